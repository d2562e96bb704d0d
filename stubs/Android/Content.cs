// Stand-in for Android.Content and Android.Content.PM (contexts, intents and manifest flags, not
// available off Android): only the members that src/MainActivity.cs and the other stand-ins use.
using System;

namespace Android.Content
{
    /// <summary>
    /// Access to the app's environment.
    /// </summary>
    public class Context
    {
        /// <summary>
        /// The context of the whole app, there before any activity.
        /// </summary>
        internal static readonly Context Application = new Context();
    }

    /// <summary>
    /// A message between activities, here only passed along with activity results.
    /// </summary>
    public class Intent
    {
    }
}

namespace Android.Content.PM
{
    /// <summary>
    /// Configuration changes an activity handles itself instead of being restarted.
    /// </summary>
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    /// <summary>
    /// How a new launch of an activity relates to the task's existing instances.
    /// </summary>
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }
}
