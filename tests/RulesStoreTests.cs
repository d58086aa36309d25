/*
 * Tests check three things: the object cache's reuse, limit and timeout rules, the duplicate and
 * swap rules of NoOrderArray, and how card, shop, board and gold data is saved. Cache and board
 * tests drive a running game through TestGame and GameHost, and advance time with Run or Frame so
 * that reclaims and restores can take effect. Save tests begin from RulesKit.FreshSave, or start
 * the game twice on one prefs file. The array tests need no game at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using CT = CardsData.CardType;
using Q = CardsData.Quality;

public class RulesCacheTests
{
    /// <summary>
    /// Spawns with no parent, so a reused instance shows whether the parent it had before was
    /// dropped.
    /// </summary>
    static GameObject Spawn(GameObject origin, int tag)
    {
        return CacheController.Instance.InstantiatePrefab(origin, Vector3.zero, Quaternion.identity, null, tag);
    }

    // A reclaimed object waits ~0.1 s before it is handed out again, active, under the parent it is
    // asked for; reclaiming it twice in that time pools it once.
    [Fact]
    public void ReclaimedObjectIsReused()
    {
        GameHost host = TestGame.StartPlaying();
        GameObject origin = new GameObject("Probe");
        Transform parent = new GameObject("Parent").transform;
        GameObject a = CacheController.Instance.InstantiatePrefab(origin, Vector3.zero, Quaternion.identity, parent, CacheController.CACHE_TAG_BULLET);
        CacheController.Instance.ReclaimInstance(a);
        CacheController.Instance.ReclaimInstance(a);
        Assert.False(a.activeInHierarchy);
        // Still within the wait, so the cache cannot hand a out yet and makes a new object
        // instead.
        Assert.NotSame(a, Spawn(origin, CacheController.CACHE_TAG_BULLET));
        host.Run(0.3f);
        GameObject b = Spawn(origin, CacheController.CACHE_TAG_BULLET);
        Assert.Same(a, b);
        Assert.True(b.activeInHierarchy);
        Assert.Null(b.transform.parent);
    }

    // Text and gold animations pool 32 per prefab, anything else 8; the rest are destroyed.
    [Theory]
    [InlineData(CacheController.CACHE_TAG_BULLET, 8)]
    [InlineData(CacheController.CACHE_TAG_TEXT, 32)]
    [InlineData(CacheController.CACHE_TAG_GOLD_ANIM, 32)]
    public void PoolLimit(int tag, int limit)
    {
        GameHost host = TestGame.StartPlaying();
        GameObject origin = new GameObject("Probe");
        // All limit + 3 are live at once, so reclaiming them overfills the pool by 3. For bullets
        // that means 11 made, 8 kept and 3 destroyed.
        List<GameObject> made = Enumerable.Range(0, limit + 3).Select(_ => Spawn(origin, tag)).ToList();
        // Spawned before the reclaims, so it is a new object and not one from the pool.
        GameObject extra = Spawn(origin, tag);
        made.ForEach(CacheController.Instance.ReclaimInstance);
        host.Run(0.5f);
        // Unity's == treats destroyed objects as null, so this counts the survivors.
        Assert.Equal(limit, made.Count(go => go != null));
        // The pool is already full, so this reclaim destroys extra within one frame.
        CacheController.Instance.ReclaimInstance(extra);
        host.Frame();
        Assert.True(extra == null);
    }

    /// <summary>
    /// The object survives 18 s but is gone by 21.5 s, which bounds the idle lifetime between the
    /// two.
    /// </summary>
    [Fact]
    public void IdlePooledObjectsDieAfter20Seconds()
    {
        GameHost host = TestGame.StartPlaying();
        GameObject origin = new GameObject("Probe");
        GameObject a = Spawn(origin, CacheController.CACHE_TAG_BULLET);
        CacheController.Instance.ReclaimInstance(a);
        host.Run(18f);
        Assert.True(a != null);
        host.Run(3.5f);
        Assert.True(a == null);
        // Once the pooled object is destroyed, a spawn has to make a fresh one.
        Assert.NotSame(a, Spawn(origin, CacheController.CACHE_TAG_BULLET));
    }

    /// <summary>
    /// Covers one object in each state: pooled (reclaimed and past its wait), active (never
    /// reclaimed) and pending (reclaimed, still waiting).
    /// </summary>
    [Fact]
    public void DestroyAllTakesActivePendingAndPooled()
    {
        GameHost host = TestGame.StartPlaying();
        GameObject origin = new GameObject("Probe");
        GameObject pooled = Spawn(origin, CacheController.CACHE_TAG_BULLET);
        CacheController.Instance.ReclaimInstance(pooled);
        host.Run(0.3f);
        // Other prefabs are used so that these spawns are not served from the pool that holds
        // pooled.
        GameObject active = Spawn(new GameObject("Other"), CacheController.CACHE_TAG_BULLET);
        GameObject pending = Spawn(new GameObject("Third"), CacheController.CACHE_TAG_BULLET);
        CacheController.Instance.ReclaimInstance(pending);
        CacheController.Instance.DestroyAll();
        host.Frame();
        Assert.True(pooled == null && active == null && pending == null);
        // The cache still spawns after DestroyAll.
        Assert.NotNull(Spawn(origin, CacheController.CACHE_TAG_BULLET));
    }
}

public class RulesNoOrderArrayTests
{
    class Item { }

    /// <summary>
    /// Add ignores an item that is already present, while AddForce appends it anyway, leaving two
    /// slots with the same reference.
    /// </summary>
    [Fact]
    public void AddSkipsDuplicatesAddForceKeepsThem()
    {
        Item a = new Item();
        NoOrderArray<Item> arr = new NoOrderArray<Item>();
        arr.Add(a);
        arr.Add(a);
        Assert.Equal(1, arr.Count);
        arr.AddForce(a);
        Assert.Equal(2, arr.Count);
        Assert.Same(a, arr[1]);
    }

    // Removal moves the last item into the gap; a freed slot is reused by the next Add.
    [Fact]
    public void RemoveAtIndexSwapsTheLastIn()
    {
        Item a = new Item(), b = new Item(), c = new Item(), d = new Item();
        NoOrderArray<Item> arr = new NoOrderArray<Item>();
        arr.Add(a); arr.Add(b); arr.Add(c);
        // Removing index 0 from [a, b, c] moves c into slot 0, giving [c, b, null].
        Assert.Same(a, arr.RemoveAtIndex(0));
        Assert.Equal(new[] { c, b }, new[] { arr[0], arr[1] });
        Assert.Null(arr[2]);
        // Index 2 is now past Count, so the call returns null and the count stays at 2.
        Assert.Null(arr.RemoveAtIndex(2));
        Assert.Equal(2, arr.Count);
        // d fills slot 2. Remove(c) then moves d into slot 0, giving [d, b].
        arr.Add(d);
        arr.Remove(c);
        Assert.Equal(new[] { d, b }, new[] { arr[0], arr[1] });
        Assert.Equal(2, arr.Count);
    }
}

public class RulesSaveDataTests
{
    // Counts are kept apart per type, quality and opened state; turning cards over never goes below 0.
    [Fact]
    public void CardsPerTypeQualityAndState()
    {
        RulesKit.FreshSave();
        RulesKit.OwnCards(CT.CubeDamage, Q.Rare, 2);
        RulesKit.OwnCards(CT.CubeDamage, Q.Rare, 2);
        // false adds 3 unopened cards. The opened count stays 2 + 2 = 4.
        RulesKit.OwnCards(CT.CubeDamage, Q.Rare, 3, false);
        Assert.Equal(4, SaveData.CARD.LOAD(CT.CubeDamage, Q.Rare, true));
        Assert.Equal(0, SaveData.CARD.LOAD(CT.CubeDamage, Q.Normal, true));
        Assert.Equal(0, SaveData.CARD.LOAD(CT.CubeCritRate, Q.Rare, true));
        // 3 unopened minus 1 leaves 2. The next call takes 5 from 2 and clamps at 0, and the
        // opened count is untouched.
        SaveData.CARD.CLEAN_BACK_CARD(new CardsData.Data { type = CT.CubeDamage, quality = Q.Rare, Amount = 1 });
        Assert.Equal(2, SaveData.CARD.LOAD(CT.CubeDamage, Q.Rare, false));
        SaveData.CARD.CLEAN_BACK_CARD(new CardsData.Data { type = CT.CubeDamage, quality = Q.Rare, Amount = 5 });
        Assert.Equal(0, SaveData.CARD.LOAD(CT.CubeDamage, Q.Rare, false));
        Assert.Equal(4, SaveData.CARD.LOAD(CT.CubeDamage, Q.Rare, true));
    }

    [Fact]
    public void ShopOfferPerSlot()
    {
        RulesKit.FreshSave();
        CardsData.Data offer = new CardsData.Data { type = CT.Gem, quality = Q.Legendary, Amount = 3 };
        // The offer goes to slot 1 and the sold-out flag to slot 2. Loads are keyed by type,
        // quality and slot.
        SaveData.CARD.SAVE_SHOP_CARD_PRODUCT(offer, 1);
        SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_SAVE(true, 2);
        Assert.Equal(3, SaveData.CARD.LOAD_SHOP_CARD_PRODUCT(CT.Gem, Q.Legendary, 1));
        Assert.Equal(0, SaveData.CARD.LOAD_SHOP_CARD_PRODUCT(CT.Gem, Q.Legendary, 2));
        Assert.Equal(0, SaveData.CARD.LOAD_SHOP_CARD_PRODUCT(CT.Gem, Q.Rare, 1));
        Assert.True(SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_LOAD(2));
        Assert.False(SaveData.CARD.PRODUCT_SOLD_OUT_STATUS_LOAD(1));
        SaveData.CARD.CLEAN_OLD_SHOP_CARD_PRODUCT(offer, 1);
        Assert.Equal(0, SaveData.CARD.LOAD_SHOP_CARD_PRODUCT(CT.Gem, Q.Legendary, 1));
    }

    // Cubes are saved per cell kind and index, cleared with their cell, and restored only into unlocked cells.
    [Fact]
    public void BoardCubesSavedClearedAndRestored()
    {
        // Both starts share this prefs path, so the second start reads what the first one stored.
        string prefs = TestGame.NewPrefs();
        GameHost host = TestGame.Start(prefs, () => { SaveData.TUTORIAL_PHASE.VALUE = 2000; SaveData.MISSION_LEVEL.VALUE = 3; }, 4f);
        CubeManager cm = GameManager.Instance.CubeManager;
        Cube gone = cm.AddCube(2, true, CubeSetting.ColorType.yellow, host.MergeCell(0));
        cm.AddCube(3, true, CubeSetting.ColorType.red, host.MergeCell(2));
        cm.AddCube(4, true, CubeSetting.ColorType.yellow, host.TurretCell(0));
        // Merge index 2 is saved as (red, 3). Nothing is saved at turret index 2.
        Assert.Equal(Tuple.Create(CubeSetting.ColorType.red, 3), SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.MERGE, 2));
        Assert.Null(SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.TURRET, 2));
        // Clearing the cube on merge cell 0 removes its saved entry.
        SaveData.CONTAINER_CUBE_DATA_CLEAR(gone);
        Assert.Null(SaveData.CONTAINER_CUBE_DATA_LOAD(SaveData.CONTAINER_DATA_TYPE.MERGE, 0));
        PlayerPrefs.SetString("CONTAINER_CUBE_1_7", "0,5");
        host.Execute("quit");

        // Starts again with no prepare step, for 2 s.
        host = TestGame.Start(prefs, null, 2f);
        Assert.Null(host.MergeCell(0).Cube);
        Assert.Equal(3, host.MergeCell(2).Cube.CubeLevel);
        Assert.Equal(CubeSetting.ColorType.red, host.MergeCell(2).Cube.ColorType);
        // The turret cell's cube comes back with the turret fight type.
        Assert.Equal(CubeSetting.FightType.turret, host.TurretCell(0).Cube.FightTypeState);
        Assert.True(host.MergeCell(7).Locked);
        Assert.Null(host.MergeCell(7).Cube);
    }

    // Gold is capped at uint.MaxValue and floored at 0; the counter hears (animate, amount, total) when asked.
    [Theory]
    [InlineData(20u, true, 5u, true, 25u, "add False 5 25")]
    [InlineData(4294967290u, true, 100u, true, 4294967295u, "add False 100 4294967295")]
    [InlineData(20u, false, 30u, true, 0u, "cut False 30 0")]
    [InlineData(20u, false, 5u, false, 15u, "")]
    public void GoldCapFloorAndMessages(uint start, bool add, uint amount, bool send, uint gold, string message)
    {
        RulesKit.FreshSave();
        // Adds start − 20 on top of the fresh save, so that gold equals start. For 4294967290 that
        // means adding 4294967270.
        SaveData.GOLD.AddGold(start - 20, false, false);
        List<string> heard = new List<string>();
        Messenger<bool, uint, uint>.AddListener(DLEvents.UI_ADD_GOLD, (a, v, t) => heard.Add("add " + a + " " + v + " " + t));
        Messenger<bool, uint, uint>.AddListener(DLEvents.UI_CUT_GOLD, (a, v, t) => heard.Add("cut " + a + " " + v + " " + t));
        // Case 2: 4294967290 + 100 is capped at 4294967295, and the message reports the requested
        // 100 with the capped total. Case 3: 20 − 30 floors at 0. Case 4: send is false, so no
        // message.
        if (add) SaveData.GOLD.AddGold(amount, false, send);
        else SaveData.GOLD.CutGold(amount, false, send);
        Assert.Equal(gold, SaveData.GOLD.GetGold());
        Assert.Equal(message, string.Join("|", heard));
    }
}
