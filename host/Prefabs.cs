// The prefabs the game loads through Resources, built from the game's components with blank art,
// as the Unity project's prefab assets would hold them.
using EnergyBarToolkit;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Prefabs
{
    /// <summary>
    /// Registers each prefab under the path the game loads it by. BuildingAssets stays on for the
    /// whole build, and the finally turns it off even if a builder throws.
    /// </summary>
    public static void Register()
    {
        EngineLoop.BuildingAssets = true;
        try
        {
            // One cube for each colour, but turrets and bullets only at level 1_1, for example
            // turret_<colour>_1_1. A path for any other level is not registered here.
            foreach (CubeSetting.ColorType colour in System.Enum.GetValues(typeof(CubeSetting.ColorType)))
            {
                Resources.Register(CubeSetting.CubePath(colour), CubePrefab(colour));
                Resources.Register(CubeSetting.TurretPath(colour, 1, 1), TurretPrefab(colour));
                Resources.Register(CubeSetting.BulletPath(colour, 1, 1), BulletPrefab(colour));
            }
            // Enemy codes 1 to 9 only.
            for (int i = 1; i <= 9; i++)
                Resources.Register("enemies/enemy_" + i, EnemyPrefab(i));

            Resources.Register(GameSettings.RES_DROP_POINT_EFFECT, Particle(GameSettings.RES_DROP_POINT_EFFECT, "Rings"));
            Resources.Register(GameSettings.RES_NO_GRID_TIP_EFFECT, Particle(GameSettings.RES_NO_GRID_TIP_EFFECT));
            GameObject explosion = Particle(GameSettings.RES_ENEMY_EXPLOSION);
            // A one-shot effect: it plays once, then the stop action the game sets destroys it.
            ParticleSystem.MainModule explosionMain = explosion.GetComponent<ParticleSystem>().main;
            // MainModule is a struct, yet its setters write through to the particle system, so the
            // copy does not need to be assigned back.
            explosionMain.loop = false;
            Resources.Register(GameSettings.RES_ENEMY_EXPLOSION, explosion);
            Resources.Register(GameSettings.RES_ASHCAN_TIP, Particle(GameSettings.RES_ASHCAN_TIP));
            Resources.Register(GameSettings.RES_TURRET_LOCK, Make.Obj(GameSettings.RES_TURRET_LOCK, null, typeof(MeshRenderer)));
            Resources.Register(GameSettings.RES_MERGE_LOCK, Make.Obj(GameSettings.RES_MERGE_LOCK, null, typeof(MeshRenderer)));
            Resources.Register(GameSettings.RES_TIP_EMPTY_TURRET, Make.Obj(GameSettings.RES_TIP_EMPTY_TURRET, null, typeof(MeshRenderer)));
            // The 3D gold and card pickups get a Rigidbody and a BoxCollider, so physics moves
            // them.
            Resources.Register(GameSettings.RES_GOLD_3D, Make.Obj(GameSettings.RES_GOLD_3D, null, typeof(GoldUnit), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer)));
            Resources.Register(GameSettings.RES_CARD_ICON3D, Make.Obj(GameSettings.RES_CARD_ICON3D, null, typeof(CardIcon3D), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer)));
            Resources.Register(GameSettings.RES_UFO, UfoPrefab());
            Resources.Register(GameSettings.RES_ENEMY_LIFE_BAR, LifeBarPrefab());
            Resources.Register(GameSettings.RES_TIP_DAMAGE, DamageTipPrefab());
            // The mission start banner holds "MissionLevel", while the boss start and end banners
            // hold "MissionText".
            Resources.Register(GameSettings.RES_TIP_START_MISSION, BannerPrefab(GameSettings.RES_TIP_START_MISSION, "MissionLevel"));
            Resources.Register(GameSettings.RES_TIP_START_MISSION_BOSS, BannerPrefab(GameSettings.RES_TIP_START_MISSION_BOSS, "MissionText"));
            Resources.Register(GameSettings.RES_TIP_END_MISSION, BannerPrefab(GameSettings.RES_TIP_END_MISSION, "MissionText"));
            Resources.Register(GameSettings.RES_CARD_ICON, CardIconPrefab());
            Resources.Register(GameSettings.RES_GEM_ICON, Make.UI(GameSettings.RES_GEM_ICON, null, typeof(Image)));
            Resources.Register(GameSettings.RES_SELL_CUBE_TIP, Make.UI(GameSettings.RES_SELL_CUBE_TIP, null, typeof(Text)));
        }
        finally
        {
            EngineLoop.BuildingAssets = false;
        }
    }

    static GameObject CubePrefab(CubeSetting.ColorType colour)
    {
        GameObject go = Make.Obj("cube_" + CubeSetting.StringFromColorType(colour), null, typeof(MeshRenderer), typeof(BoxCollider));
        // The collider is 1.6 units on each side, and the labels sit 1.2 above the centre.
        go.GetComponent<BoxCollider>().size = Vector3.one * 1.6f;
        Transform labels = Make.Obj("LabelContainer", go.transform, new Vector3(0, 1.2f, 0)).transform;
        Cube cube = go.AddComponent<Cube>();
        // label and label_6tip are private fields of Cube, so they are set through Make.Field.
        Make.Field(cube, "label", Make.Comp<TextMeshPro>("Label", labels));
        Make.Field(cube, "label_6tip", Make.Comp<TextMeshPro>("Label_6tip", labels));
        cube.labelContainer = labels;
        cube.mergeEffect = Make.Comp<ParticleSystem>("MergeEffect", go.transform);
        return go;
    }

    static GameObject TurretPrefab(CubeSetting.ColorType colour)
    {
        GameObject go = Make.Obj("turret_" + CubeSetting.StringFromColorType(colour) + "_1_1", null, typeof(MeshRenderer));
        // 1.2 up and 1.2 forward of the turret's pivot.
        Make.Obj("FirePoint", go.transform, new Vector3(0, 1.2f, 1.2f));
        Make.Comp<ParticleSystem>("AttackX2Particle", go.transform);
        return go;
    }

    static GameObject BulletPrefab(CubeSetting.ColorType colour)
    {
        GameObject go = Make.Obj("bullet_" + CubeSetting.StringFromColorType(colour) + "_1_1", null, typeof(Rigidbody), typeof(SphereCollider));
        SphereCollider sphere = go.GetComponent<SphereCollider>();
        sphere.radius = 0.25f;
        // A trigger reports overlaps without pushing what it hits.
        sphere.isTrigger = true;
        Make.Comp<ParticleSystem>("Trail", go.transform);
        go.AddComponent<Bullet>();
        return go;
    }

    static GameObject EnemyPrefab(int code)
    {
        GameObject go = Make.Obj("enemy_" + code, null, typeof(AIPath), typeof(AIDestinationSetter), typeof(BoxCollider));
        BoxCollider box = go.GetComponent<BoxCollider>();
        // A centre of 1 and a height of 2 span y 0 to 2. The bar point at 2.5 sits 0.5 above the
        // box.
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1.2f, 2, 1.2f);
        Make.Obj("Model", go.transform, typeof(SkinnedMeshRenderer), typeof(Animator));
        Enemy enemy = go.AddComponent<Enemy>();
        enemy.barPoint = Make.Obj("BarPoint", go.transform, new Vector3(0, 2.5f, 0)).transform;
        enemy.superBossEff = Make.Comp<ParticleSystem>("SuperBossEff", go.transform).gameObject;
        return go;
    }

    static GameObject Particle(string name, string child = null)
    {
        GameObject go = Make.Obj(name, null, typeof(ParticleSystem));
        if (child != null) Make.Comp<ParticleSystem>(child, go.transform);
        return go;
    }

    static GameObject UfoPrefab()
    {
        GameObject go = Make.Obj(GameSettings.RES_UFO, null, typeof(BoxCollider), typeof(MeshRenderer));
        go.GetComponent<BoxCollider>().size = new Vector3(3, 2, 3);
        // LAYER_UFO must name a layer defined in the project. NameToLayer returns -1 for an
        // unknown name, and -1 is no valid layer.
        go.layer = LayerMask.NameToLayer(GameSettings.LAYER_UFO);
        Make.Obj("CardIcon3D", go.transform, typeof(MeshRenderer));
        return go;
    }

    static GameObject LifeBarPrefab()
    {
        GameObject go = Make.UI(GameSettings.RES_ENEMY_LIFE_BAR, null);
        EnemyLifeBar bar = go.AddComponent<EnemyLifeBar>();
        bar.lifeBar = Make.UI<EnergyBar>("LifeBar", go.transform);
        bar.eliteIcon = Make.UI("EliteIcon", go.transform, typeof(Image));
        bar.bossIcon = Make.UI("BossIcon", go.transform, typeof(Image));
        return go;
    }

    static GameObject DamageTipPrefab()
    {
        GameObject go = Make.UI(GameSettings.RES_TIP_DAMAGE, null, typeof(TextMeshProUGUI));
        Make.Inactive(Make.UI("Frame", go.transform, typeof(Image)));
        return go;
    }

    static GameObject BannerPrefab(string name, string textName)
    {
        GameObject go = Make.UI(name, null, typeof(CanvasGroup));
        Transform container = Make.UI("Container", go.transform).transform;
        Make.UI(textName, container, typeof(SuperTextMesh));
        return go;
    }

    /// <summary>
    /// Also used for the cards list item in BootScene. It does not set BuildingAssets itself; its
    /// callers do.
    /// </summary>
    public static GameObject CardIconPrefab()
    {
        GameObject go = Make.UI(GameSettings.RES_CARD_ICON, null);
        CardIcon icon = go.AddComponent<CardIcon>();
        icon.back = Make.UI<RectTransform>("Back", go.transform);
        icon.front_normal = CardFront("Front_Normal", go.transform);
        icon.front_rare = CardFront("Front_Rare", go.transform);
        icon.front_legendary = CardFront("Front_Legendary", go.transform);
        icon.amountLabel = Make.UI<Text>("Amount", go.transform);
        icon.idleParticle = Make.Comp<ParticleSystem>("IdleParticle", go.transform);
        icon.normalParticle = Make.Comp<ParticleSystem>("NormalParticle", go.transform);
        icon.rareParticle = Make.Comp<ParticleSystem>("RareParticle", go.transform);
        icon.legendaryParticle = Make.Comp<ParticleSystem>("LegendaryParticle", go.transform);
        icon.descriptionText = Make.UI<Text>("Description", go.transform);
        icon.additionValueText = Make.UI<Text>("AdditionValue", go.transform);
        return go;
    }

    static RectTransform CardFront(string name, Transform parent)
    {
        RectTransform front = Make.UI<RectTransform>(name, parent);
        Make.UI("Icon", front, typeof(Image));
        // All three fronts start inactive; none shows until CardIcon switches one on.
        front.gameObject.SetActive(false);
        return front;
    }
}
