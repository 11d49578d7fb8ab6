// Game-wide constants of the miraTo code.
namespace miraTo
{
    public static class Config
    {
        /// <summary>
        /// Being const, any branch on this flag is fixed when built, unlike the static values
        /// below, which can change at runtime.
        /// </summary>
        public const bool LOAD_DATA_FROM_DOCUMENTS = false;

        public static string sortingLayerNameBackground = "Background";
        public static int tweenIdGame = 1001;
        public static float decalDistanceFromShape = 0.01f;
        public static float uiContentMargin = 0.2f;
    }
}
