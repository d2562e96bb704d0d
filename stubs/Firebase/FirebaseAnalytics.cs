// Stand-in for Firebase.Analytics (app analytics, not served here): a plain stand-in; the one
// instance notes in the console log (stderr) that analytics started for the app.
using System;
using Android.App;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics
    {
        private static readonly object Sync = new object();
        private static FirebaseAnalytics _instance;

        private FirebaseAnalytics()
        {
        }

        /// <summary>
        /// The app's one analytics instance, made on the first call.
        /// </summary>
        public static FirebaseAnalytics GetInstance(Activity activity)
        {
            lock (Sync)
            {
                if (_instance == null)
                {
                    _instance = new FirebaseAnalytics();
                    Console.Error.WriteLine($"[Firebase] Analytics started for {activity.GetType().Name}");
                }
                return _instance;
            }
        }
    }
}
