// Stand-in for I2 Localization's LocalizationManager (headless: no translations are loaded, so a term translates to itself).
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string GetTermTranslation(string Term)
        {
            return Term;
        }

        public static string GetTermTranslation(string Term, bool FixForRTL, int maxLineLengthForRTL)
        {
            return Term;
        }
    }
}
