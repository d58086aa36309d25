using UnityEngine;

/// <summary>
/// The card table. m_Data holds the rows type by type, each type's Normal, Rare and Legendary rows
/// side by side, so a row's index plus a quality difference gives the same type in that quality.
/// </summary>
public class CardsData : ScriptableObject
{
    public enum CardType
    {
        CubeDamage,
        CubeCritRate,
        CubeCritDamage,
        CoinDropRate,
        CubeUpgradeDiscount,
        CubeCreaterUpgradeDiscount,
        MonsterLifeDiscount,
        EliteLifeDiscount,
        BossLifeDiscount,
        Gem,
    }

    public enum Quality
    {
        Normal,
        Rare,
        Legendary,
    }

    [System.Serializable]
    public class Data
    {
        public CardType type;
        public Quality quality;
        /// <summary>
        /// Most cards of this row a player can hold; negative means no limit.
        /// </summary>
        public int maxAmount;
        public bool isOpened;
        public Sprite icon;
        public string descriptionTerm;
        /// <summary>
        /// Effect of one card: a percentage, or gems for a Gem card.
        /// </summary>
        public int effectValue;
        /// <summary>
        /// Gem price of one card in the shop.
        /// </summary>
        public int gemPrice;

        /// <summary>
        /// How many cards this entry stands for.
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// Effect of all the cards held: effectValue per card.
        /// </summary>
        public int GetEffectValue
        {
            get { return effectValue * Amount; }
        }

        public int GetGemPrice
        {
            get { return gemPrice * Amount; }
        }

        int gemAmount, gemAmountRolledFor;

        /// <summary>
        /// Gems a Gem card gives for its amount, rolled by GameSettings.GET_GEM_COUNT_FROM_GEM_CARD
        /// once for each amount, so the card shows what it gives.
        /// </summary>
        public int GemAmount
        {
            get
            {
                if (type != CardType.Gem)
                    return 0;
                if (gemAmountRolledFor != Amount)
                {
                    gemAmount = GameSettings.GET_GEM_COUNT_FROM_GEM_CARD(quality, Amount);
                    gemAmountRolledFor = Amount;
                }
                return gemAmount;
            }
        }
    }

    public Data[] m_Data;

    /// <summary>
    /// A new entry with the row's values and the given amount.
    /// </summary>
    public static Data GetCopy(Data data, int amount)
    {
        return new Data
        {
            type = data.type,
            quality = data.quality,
            maxAmount = data.maxAmount,
            isOpened = data.isOpened,
            icon = data.icon,
            descriptionTerm = data.descriptionTerm,
            effectValue = data.effectValue,
            gemPrice = data.gemPrice,
            Amount = amount,
        };
    }
}
