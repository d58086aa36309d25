using UnityEngine;

/// <summary>
/// The upgrade table; the row of a type is m_Data[(int)type - 1].
/// </summary>
public class UpgradeData : ScriptableObject
{
    public enum UpgradeDataType
    {
        CubeCrater = 1,
        YellowCrystal,
        RedCrystal,
        GreenCrystal,
        BlueCrystal,
    }

    [System.Serializable]
    public class Data
    {
        public uint basePrice;
        /// <summary>
        /// Damage a crystal level adds before the key point bonus.
        /// </summary>
        public int baseDamage;
        /// <summary>
        /// Levels at which levelKeyPointBonus[i] is added to the damage multiple.
        /// </summary>
        public int[] levelKeyPoints;
        public int[] levelKeyPointBonus;
        public int maxLevel;
    }

    public Data[] m_Data;
}
