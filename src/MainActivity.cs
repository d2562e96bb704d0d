/*
 * Android entry activity. It picks a platform theme, initializes Xamarin.Essentials, the Google
 * sign-in client, Xamarin.Forms and Firebase Analytics, and loads the shared App. It also hands
 * Google sign-in activity results back to the plugin.
 */
using Firebase.Analytics;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AuditApp.Android;
using Plugin.GoogleClient;
using LoneWolf.Droid;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace LoneWolf.Droid
{
    [Activity(Label = "Lone Wolf", Icon = "@drawable/ic_launcher", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsApplicationActivity
    {
        private const int GoogleSignInRequestCode = 9637;

        protected override void OnCreate(Bundle bundle)
        {
            Window.RequestFeature(Android.Views.WindowFeatures.ActionBar);
            // Material theme on Android 5.0 (Lollipop) and later, Holo on older versions.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                SetTheme(Android.Resource.Style.ThemeMaterial);
            }
            else
            {
                SetTheme(Android.Resource.Style.ThemeHolo);
            }

            _ = Xamarin.Essentials.Platform.AppContext;
            _ = Xamarin.Essentials.Platform.CurrentActivity;
            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            // OnActivityResult matches the request code passed here to route the sign-in result
            // back.
            GoogleClientManager.Initialize(this, "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com", "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com", null, null, GoogleSignInRequestCode);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
            FirebaseAnalytics.GetInstance(this);
            AndroidPlaystoreAudit.Instance.Run(this);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Other request codes are left to the base handling; a matching one lets the plugin
            // complete a pending Google sign-in.
            if (requestCode == GoogleSignInRequestCode)
            {
                GoogleClientManager.OnAuthCompleted(requestCode, resultCode, data);
            }
        }        
    }
}
