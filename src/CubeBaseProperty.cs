using UnityEngine;

/// <summary>
/// A cube's fighting values. Colour sets the kind of shot: red bursts over an area, green poisons
/// and blue slows (Bullet does those by colour), yellow fires fastest.
/// </summary>
public class CubeBaseProperty
{
    /// <summary>
    /// Power of a level 1 cube; each level doubles it, as a cube is made of two of the level below.
    /// </summary>
    const double BASE_POWER = 5;

    public CubeSetting.ColorType colorType;
    public int secondaryType;
    public int starLevel;
    public int cubeLevel;

    public CubeSetting.FightType fightTypeState;
    public float bulletExplosionRange;
    public float lookAtSpeed = 10f;
    public float faceToArea = 1f;

    public double AttackPower { get; private set; }
    public float AttackRange { get; private set; }
    /// <summary>
    /// Shots per CubeSetting.BASE_SPEED_TIME seconds.
    /// </summary>
    public float AttackSpeed { get; private set; }

    public CubeBaseProperty(CubeSetting.ColorType colorType, int secondaryType, int starLevel, int cubeLevel)
    {
        this.colorType = colorType;
        this.secondaryType = secondaryType;
        this.starLevel = starLevel;
        this.cubeLevel = cubeLevel;

        // Cube.IsFacedToTarget fires only at a target within faceToArea + 2 ahead of the fire point,
        // so a turret keeps its target only while it is about that close.
        AttackRange = 4.5f;
        switch (colorType)
        {
            case CubeSetting.ColorType.yellow:
                AttackSpeed = 12f;
                break;
            case CubeSetting.ColorType.red:
                AttackSpeed = 8f;
                bulletExplosionRange = 3f;
                break;
            default:
                AttackSpeed = 10f;
                break;
        }
    }

    /// <summary>
    /// Power from the cube level plus the colour's crystal, raised by the CubeDamage cards, doubled
    /// while double attack runs or for a premium user.
    /// </summary>
    public void UpdateProperty()
    {
        double power = BASE_POWER * System.Math.Pow(2, cubeLevel - 1);

        switch (colorType)
        {
            case CubeSetting.ColorType.yellow:
                power += GameSettings.UPGRADE_ADDITION(UpgradeData.UpgradeDataType.YellowCrystal);
                break;
            case CubeSetting.ColorType.red:
                power += GameSettings.UPGRADE_ADDITION(UpgradeData.UpgradeDataType.RedCrystal);
                break;
            case CubeSetting.ColorType.green:
                power += GameSettings.UPGRADE_ADDITION(UpgradeData.UpgradeDataType.GreenCrystal);
                break;
            case CubeSetting.ColorType.blue:
                power += GameSettings.UPGRADE_ADDITION(UpgradeData.UpgradeDataType.BlueCrystal);
                break;
        }

        power += power * GameSettings.CARDS_ADDITION(CardsData.CardType.CubeDamage) / 100d;

        if (SaveData.ADS_DOUBLE_ATTACK.VALUE || SaveData.IS_PREMIUM_USER.VALUE)
        {
            power *= 2;
        }

        AttackPower = power;
    }

    /// <summary>
    /// The point shots go for: the middle of the enemy, half a unit above its origin.
    /// </summary>
    public Vector3 GetAimPosition(Transform target)
    {
        return target.position + Vector3.up * 0.5f;
    }

    /// <summary>
    /// Launch velocity of a shot from firePoint that arcs up to two units over the target and comes
    /// down on it.
    /// </summary>
    public Vector3 BulletForce(Transform firePoint, Transform target)
    {
        return DLUtils.FindInitialVelocity(firePoint.position, GetAimPosition(target), 2f);
    }
}
