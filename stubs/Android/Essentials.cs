// Stand-in for the Android part of Xamarin.Essentials.Platform (its netstandard build lacks it):
// the application context, the current activity and Init, the members src/MainActivity.cs uses.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// The application context, there before any activity.
        /// </summary>
        public static Context AppContext => Context.Application;

        /// <summary>
        /// The activity given to <see cref="Init"/>; null before.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }
}
