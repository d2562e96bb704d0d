// Stand-in for Plugin.DeviceInfo (device facts, not served here): a plain stand-in that answers
// the version of the stand-in Android device.
using System;

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        /// <summary>
        /// The OS release as Android reports it, e.g. "9".
        /// </summary>
        string Version { get; }

        /// <summary>
        /// <see cref="Version"/> as major.minor.
        /// </summary>
        Version VersionNumber { get; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new StandInDeviceInfo();
    }

    internal class StandInDeviceInfo : IDeviceInfo
    {
        public string Version => Android.OS.Build.VERSION.Release;

        public Version VersionNumber
        {
            get
            {
                if (System.Version.TryParse(Version, out Version version))
                {
                    return version;
                }
                return int.TryParse(Version, out int major) ? new Version(major, 0) : new Version(0, 0);
            }
        }
    }
}
