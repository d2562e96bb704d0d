// Stand-in for Android.OS (saved state and the device's build facts, not available off Android):
// only the members that src/MainActivity.cs uses. The stand-in device runs Android 9 (API 28), the
// same version the Plugin.DeviceInfo stand-in answers.

namespace Android.OS
{
    /// <summary>
    /// Saved state handed to an activity when it is created again; a fresh start passes null.
    /// </summary>
    public class Bundle
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;

            public static string Release => "9";
        }
    }

    /// <summary>
    /// Android API levels.
    /// </summary>
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        P = 28
    }
}
