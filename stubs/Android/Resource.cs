// Stand-in for Android.Resource (the platform's resource ids, not available off Android): the two
// theme ids that src/MainActivity.cs picks from, with their Android values.

namespace Android
{
    public static class Resource
    {
        public static class Style
        {
            public const int ThemeHolo = 16973931;
            public const int ThemeMaterial = 16974372;
        }
    }
}
