// Stand-in for Xamarin.Forms.Forms of the Xamarin.Forms Android platform: Init sets up the
// platform (see Stubs.Host.InitForms).
using Android.App;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Sets the platform services (one UI loop), the system resources, the properties store
        /// in the private folder and the alert and action sheet dialogs.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            Stubs.Host.InitForms();
        }
    }
}
