// Stand-in for Syncfusion.Licensing (licence registration, not served here): a plain stand-in
// that keeps the key it is given; the stand-in controls need no key, so none is checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// The key last registered, or null.
        /// </summary>
        public static string LicenseKey { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            LicenseKey = licenseKey;
        }
    }
}
