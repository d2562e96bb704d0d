// Stand-in for Android.App (the Android activity, not available off Android): only the members
// that src/MainActivity.cs and the other stand-ins use. The system starts an activity through
// the Perform* entries, which call the lifecycle methods the way Android does.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// A screen of the app. <see cref="PerformCreate"/>, <see cref="PerformStart"/> and
    /// <see cref="PerformStop"/> are what the system (here the launcher) calls.
    /// </summary>
    public class Activity : Context
    {
        private bool _created;
        private bool _started;

        public Window Window { get; } = new Window();

        /// <summary>
        /// The theme resource set with <see cref="SetTheme"/>; 0 until then.
        /// </summary>
        internal int ThemeResId { get; private set; }

        public void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        /// <summary>
        /// Creates the activity, as Android does when the app is launched. A null bundle means a
        /// fresh start with no saved state.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            if (_created)
            {
                throw new InvalidOperationException("The activity has already been created.");
            }
            _created = true;
            OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Makes the created activity visible.
        /// </summary>
        public void PerformStart()
        {
            if (!_created)
            {
                throw new InvalidOperationException("The activity must be created before it starts.");
            }
            if (!_started)
            {
                _started = true;
                OnStart();
            }
        }

        /// <summary>
        /// Hides the started activity, as when the user leaves the app.
        /// </summary>
        public void PerformStop()
        {
            if (_started)
            {
                _started = false;
                OnStop();
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }

    /// <summary>
    /// Manifest entry of an activity; read by the Android build, kept here as data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    /// <summary>
    /// Result code an activity sends back to the one that started it.
    /// </summary>
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }
}
