using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using CT = CardsData.CardType;
using Q = CardsData.Quality;
using UT = UpgradeData.UpgradeDataType;

public class RulesGameSettingsTests
{
    // Level/5 gold (at least 1), elite x2 before boss x8, over 10 a random 0..a fifth (20 -> 0..4), coin cards scale and truncate.
    [Theory]
    [InlineData(1, false, false, 0, 1, 1)]
    [InlineData(4, false, true, 0, 8, 8)]
    [InlineData(5, true, false, 0, 2, 2)]
    [InlineData(10, true, true, 0, 4, 4)]
    [InlineData(50, false, false, 0, 10, 10)]
    [InlineData(50, true, false, 0, 20, 24)]
    [InlineData(30, false, false, 5, 7, 7)]
    public void GoldDrop(int level, bool elite, bool boss, int rareCoinCards, int min, int max)
    {
        TestGame.StartPlaying();
        SaveData.MISSION_LEVEL.VALUE = level;
        if (rareCoinCards > 0) RulesKit.OwnCards(CT.CoinDropRate, Q.Rare, rareCoinCards);
        uint[] drops = Enumerable.Range(0, 300).Select(_ => GameSettings.DROP_GOLD_VALUE(elite, boss)).ToArray();
        Assert.Equal((uint)min, drops.Min());
        Assert.Equal((uint)max, drops.Max());
    }

    // No cards: a fixed legendary; one card (opened or not): a fixed rare; first and second leap: crit cards.
    [Theory]
    [InlineData(0, 0, CT.CubeDamage, Q.Legendary)]
    [InlineData(1, 0, CT.CubeUpgradeDiscount, Q.Rare)]
    [InlineData(2, 1, CT.CubeCritRate, Q.Legendary)]
    [InlineData(2, 2, CT.CubeCritDamage, Q.Legendary)]
    public void FirstCards(int owned, int leaps, CT type, Q quality)
    {
        RulesKit.FreshSave();
        if (owned > 0) RulesKit.OwnCards(CT.CoinDropRate, Q.Normal, 1);
        if (owned > 1) RulesKit.OwnCards(CT.Gem, Q.Normal, 1, false);
        SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE = leaps;
        CardsData.Data card = Assert.Single(GameSettings.DROP_CARD());
        Assert.Equal(type, card.type);
        Assert.Equal(quality, card.quality);
    }

    // One card per 49 levels rounded up, clamped to 1..20; an editor count skips the clamp; a product is one card.
    [Theory]
    [InlineData(1, 0, false, 1)]
    [InlineData(50, 0, false, 2)]
    [InlineData(99, 0, false, 3)]
    [InlineData(1000, 0, false, 20)]
    [InlineData(1, 25, false, 25)]
    [InlineData(1000, 0, true, 1)]
    public void CardDropCount(int level, int editorAmount, bool product, int count)
    {
        TestGame.StartPlaying();
        RulesKit.OwnCards(CT.CubeDamage, Q.Normal, 2);
        SaveData.MISSION_LEVEL.VALUE = level;
        Assert.Equal(count, GameSettings.DROP_CARD(product, false, editorAmount).Count);
    }

    // Products skip the first-card rule and gems; ad drops are never legendary.
    [Fact]
    public void ProductsGiveNoGemAndAdsNoLegendary()
    {
        TestGame.StartPlaying();
        SaveData.MISSION_LEVEL.VALUE = 500;
        List<CardsData.Data> products = Enumerable.Range(0, 200).SelectMany(_ => GameSettings.DROP_CARD(true)).ToList();
        RulesKit.OwnCards(CT.CubeDamage, Q.Normal, 2);
        List<CardsData.Data> ads = Enumerable.Range(0, 200).SelectMany(_ => GameSettings.DROP_CARD(false, true, 1)).ToList();
        Assert.DoesNotContain(products, c => c.type == CT.Gem);
        Assert.Contains(products, c => c.quality == Q.Legendary);
        Assert.True(products.Select(c => c.type).Distinct().Count() > 1);
        Assert.DoesNotContain(ads, c => c.quality == Q.Legendary);
        Assert.Contains(ads, c => c.quality == Q.Rare);
    }

    // Owned cards (opened and not) and those drawn earlier in the batch count toward a card's maximum.
    [Fact]
    public void CardDropKeepsEachMaximum()
    {
        TestGame.StartPlaying();
        RulesKit.OwnCards(CT.CubeCritRate, Q.Legendary, 2);
        RulesKit.OwnCards(CT.CubeCritRate, Q.Legendary, 1, false);
        SaveData.MISSION_LEVEL.VALUE = 1000;
        List<CardsData.Data> batch = GameSettings.DROP_CARD(false, false, 400);
        Assert.Equal(400, batch.Count);
        foreach (CardsData.Data row in DataManager.Instance.CardsData.m_Data.Where(r => r.maxAmount >= 0))
        {
            int owned = SaveData.CARD.LOAD(row.type, row.quality, true) + SaveData.CARD.LOAD(row.type, row.quality, false);
            Assert.True(owned + batch.Count(c => c.type == row.type && c.quality == row.quality) <= row.maxAmount, row.type + " " + row.quality);
        }
    }

    // Per 1000: legendary level/10 in 1..100, rare three times that, at least 3x legendary, at most 200.
    [Theory]
    [InlineData(0, 1, 3)]
    [InlineData(700, 70, 200)]
    [InlineData(5000, 100, 200)]
    public void CardQualityRates(int level, int legendary, int rare)
    {
        var rates = (Tuple<int, int, int>)RulesKit.Call(typeof(GameSettings), "GET_CARD_QUALITY_RATE", level);
        Assert.Equal(Tuple.Create(legendary, rare, 1000), rates);
    }

    // A roll under legendaryRate is legendary, under rareRate rare: rare's share is rareRate - legendaryRate.
    [Theory]
    [InlineData(1000, 1000, 100, 0)]
    [InlineData(0, 1000, 0, 100)]
    [InlineData(0, 0, 0, 0)]
    [InlineData(25, 75, 2.5, 5)]
    [InlineData(100, 200, 10, 10)]
    public void CardQualityRoll(int legendaryRate, int rareRate, double legendaryPct, double rarePct)
    {
        const int n = 20000;
        var rolls = Enumerable.Range(0, n).Select(_ => (Q)RulesKit.Call(typeof(GameSettings), "GET_RANDOM_CARD_QUALITY", legendaryRate, rareRate, 1000)).ToList();
        Assert.InRange(rolls.Count(q => q == Q.Legendary) * 100.0 / n, legendaryPct - 1, legendaryPct + 1);
        Assert.InRange(rolls.Count(q => q == Q.Rare) * 100.0 / n, rarePct - 1, rarePct + 1);
    }

    // Crater: level^3 x 10; crystals: level^2 x (5 + 25); each takes only its own discount card.
    [Theory]
    [InlineData(UT.CubeCrater, 1, null, Q.Normal, 0, 10u)]
    [InlineData(UT.YellowCrystal, 0, null, Q.Normal, 0, 0u)]
    [InlineData(UT.BlueCrystal, 3, CT.CubeUpgradeDiscount, Q.Legendary, 4, 216u)]
    [InlineData(UT.CubeCrater, 2, CT.CubeCreaterUpgradeDiscount, Q.Rare, 5, 72u)]
    [InlineData(UT.CubeCrater, 2, CT.CubeUpgradeDiscount, Q.Legendary, 4, 80u)]
    public void UpgradePrice(UT type, int level, CT? card, Q quality, int amount, uint price)
    {
        TestGame.StartPlaying();
        SaveData.SetInt("UPGRADES_LEVEL_" + (int)type, level);
        if (card != null) RulesKit.OwnCards(card.Value, quality, amount);
        Assert.Equal(price, GameSettings.UPGRADE_PRICE(type));
    }

    // Key points 10,25,50,75,99 add 1,1,2,2,4 to the multiple; past 99 the bonuses add again per cycle.
    [Theory]
    [InlineData(UT.YellowCrystal, 9, 1u, 27u)]
    [InlineData(UT.YellowCrystal, 10, 2u, 60u)]
    [InlineData(UT.YellowCrystal, 99, 11u, 3267u)]
    [InlineData(UT.YellowCrystal, 120, 12u, 4320u)]
    [InlineData(UT.YellowCrystal, 198, 21u, 12474u)]
    [InlineData(UT.RedCrystal, 10, 2u, 40u)]
    [InlineData(UT.CubeCrater, 7, 1u, 7u)]
    public void UpgradeBonus(UT type, int level, uint multiple, uint addition)
    {
        TestGame.StartPlaying();
        SaveData.SetInt("UPGRADES_LEVEL_" + (int)type, level);
        Assert.Equal(multiple, GameSettings.UPGRADE_ADDITION_MULTIPLE(type, level));
        Assert.Equal(addition, GameSettings.UPGRADE_ADDITION(type));
    }

    // level^(2.25 + level step (0.002 past the leap level, else 0.0012) + 0.01/leap) + 12; elite x2,
    // boss x4 (+10% per leap up to 50% from the leap level); discount cards come off first.
    [Theory]
    [InlineData(1, 0, false, false, null, Q.Normal, 0, 13.0)]
    [InlineData(10, 0, true, false, null, Q.Normal, 0, 389.62004)]
    [InlineData(30, 0, false, true, null, Q.Normal, 0, 9570.6798)]
    [InlineData(100, 1, false, true, null, Q.Normal, 0, 366028.86)]
    [InlineData(800, 6, false, true, null, Q.Normal, 0, 1.3465829e12)]
    [InlineData(10, 0, true, false, CT.EliteLifeDiscount, Q.Rare, 5, 350.65804)]
    [InlineData(10, 0, false, false, CT.MonsterLifeDiscount, Q.Legendary, 2, 175.32902)]
    [InlineData(10, 0, false, true, CT.BossLifeDiscount, Q.Normal, 10, 701.31608)]
    public void EnemyLife(int level, int leaps, bool elite, bool boss, CT? card, Q quality, int amount, double life)
    {
        TestGame.StartPlaying();
        SaveData.MISSION_LEVEL.VALUE = level;
        SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE = leaps;
        if (card != null) RulesKit.OwnCards(card.Value, quality, amount);
        Assert.Equal(life, GameSettings.GET_ENEMY_LIFE(elite, boss), life * 1e-5);
    }

    [Theory]
    [InlineData(0, 30)]
    [InlineData(6, 700)]
    public void LeapLevels(int leaps, int level)
    {
        Assert.Equal(level, GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(leaps));
    }

    // level x minutes (at most 240) / 12 offline or / 5 by ad; coin cards count at a quarter.
    [Theory]
    [InlineData(60, 240u, GameSettings.OfflineEarningType.Offline, 0, 1200u)]
    [InlineData(60, 240u, GameSettings.OfflineEarningType.Ads, 0, 2880u)]
    [InlineData(60, 600u, GameSettings.OfflineEarningType.Offline, 0, 1200u)]
    [InlineData(60, 240u, GameSettings.OfflineEarningType.Offline, 2, 1260u)]
    public void OfflineCoins(int level, uint minutes, GameSettings.OfflineEarningType type, int legendaryCoinCards, uint coins)
    {
        TestGame.StartPlaying();
        SaveData.MISSION_LEVEL.VALUE = level;
        if (legendaryCoinCards > 0) RulesKit.OwnCards(CT.CoinDropRate, Q.Legendary, legendaryCoinCards);
        Assert.Equal(coins, GameSettings.GET_OFFLINE_EARNING_COIN(minutes, type));
    }

    // Away one minute or less pays nothing; longer pays for whole minutes, at most 240.
    [Theory]
    [InlineData(50, null)]
    [InlineData(70, "5")]
    [InlineData(36000, "1.2k")]
    public void OfflineEarningsOnStart(int secondsAway, string shown)
    {
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        TestGame.StartPlaying(60, () => SaveData.CURRENT_TIME.VALUE = DateTime.Now.AddSeconds(-secondsAway).ToBinary());
        bool open = UnityEngine.Object.FindObjectsOfType<DoozyUI.UIElement>().Any(e => e.elementName == "OfflineEarnings_Panel" && e.isVisible);
        Assert.Equal(shown != null, open);
        if (shown != null)
            Assert.Equal(shown, OfflineManager.Instance.coinAmountText.text);
    }

    // Scenes 1..5 per leap, the route steps 1..3 every 5 leaps; the music follows the scene.
    [Theory]
    [InlineData(0, 1, 1, "BGMusic")]
    [InlineData(1, 2, 1, "BGMusic2")]
    [InlineData(9, 5, 2, "BGMusic5")]
    [InlineData(12, 3, 3, "BGMusic3")]
    [InlineData(15, 1, 1, "BGMusic")]
    [InlineData(18, 4, 1, "BGMusic4")]
    public void SceneAndMusic(int leaps, int scene, int way, string music)
    {
        RulesKit.FreshSave();
        SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE = leaps;
        Assert.Equal(Tuple.Create(scene, way), GameSettings.GET_SCENE_AND_WAY_CODE());
        Assert.Equal(music, GameSettings.MUSIC_STRING);
    }

    // After a leap: level raised past the last threshold with gold topped up to 5000 a leap, cells and colours unlocked once.
    [Theory]
    [InlineData(0, 5, 100u, 5, 100u, 4, 1, 1)]
    [InlineData(1, 5, 100u, 31, 5000u, 8, 6, 2)]
    [InlineData(1, 50, 9000u, 50, 9000u, 11, 8, 3)]
    [InlineData(2, 10, 3000u, 91, 10000u, 14, 10, 3)]
    public void LowerLevelCheck(int leaps, int level, uint gold, int newLevel, uint newGold, int merge, int turret, int colours)
    {
        RulesKit.FreshSave();
        SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE = leaps;
        SaveData.MISSION_LEVEL.VALUE = level;
        SaveData.GOLD.CutGold(SaveData.GOLD.GetGold(), false, false);
        SaveData.GOLD.AddGold(gold, false, false);
        GameSettings.CHECK_LOWER_MISSION_LEVEL();
        GameSettings.CHECK_LOWER_MISSION_LEVEL();
        Assert.Equal(newLevel, SaveData.MISSION_LEVEL.VALUE);
        Assert.Equal(newGold, SaveData.GOLD.GetGold());
        Assert.Equal(merge, SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE);
        Assert.Equal(turret, SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE);
        Assert.Equal(colours, SaveData.UNLOCKED_CUBE.VALUE);
    }
}

public class RulesMissionDataTests
{
    // 10 enemies, an elite on every 5th non-boss level, a lone boss every 10th; enemy kinds cycle 1..9 per 10 levels.
    [Theory]
    [InlineData(1, false, 0, 10, 1)]
    [InlineData(5, false, 1, 10, 1)]
    [InlineData(10, true, 0, 1, 1)]
    [InlineData(91, false, 0, 10, 1)]
    public void Waves(int level, bool boss, int elites, int enemies, int code)
    {
        MissionData m = new MissionData(level);
        Assert.Equal(boss, m.BossMission);
        Assert.Equal(elites, m.EliteCount);
        Assert.Equal(enemies, m.EnemyCount);
        Assert.Equal(code, m.EnemyCode);
    }
}
