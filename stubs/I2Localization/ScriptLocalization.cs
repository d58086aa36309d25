// Stand-in for I2 Localization (I2.Loc): the generated ScriptLocalization terms the game reads (property name = term).
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string AdForMoreTime { get { return LocalizationManager.GetTranslation("AdForMoreTime"); } }
        public static string AdsTimeOut { get { return LocalizationManager.GetTranslation("AdsTimeOut"); } }
        public static string BusinessTimeDes { get { return LocalizationManager.GetTranslation("BusinessTimeDes"); } }
        public static string BusinessTimeFreeDes { get { return LocalizationManager.GetTranslation("BusinessTimeFreeDes"); } }
        public static string BuyItemNotice { get { return LocalizationManager.GetTranslation("BuyItemNotice"); } }
        public static string MissionCompleted { get { return LocalizationManager.GetTranslation("MissionCompleted"); } }
        public static string MissionFailed { get { return LocalizationManager.GetTranslation("MissionFailed"); } }
        public static string NotEnoughGems { get { return LocalizationManager.GetTranslation("NotEnoughGems"); } }
        public static string SellCubeTip_HeighLevelCube { get { return LocalizationManager.GetTranslation("SellCubeTip_HeighLevelCube"); } }
        public static string SellCubeTip_NoMoreCube { get { return LocalizationManager.GetTranslation("SellCubeTip_NoMoreCube"); } }
    }
}
