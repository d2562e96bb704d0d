// Stand-in for Android.Views (the activity's window, not available off Android): only the members
// that src/MainActivity.cs uses.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    /// <summary>
    /// The activity's window. Features must be requested before its content is set, as on
    /// Android.
    /// </summary>
    public class Window
    {
        private readonly HashSet<WindowFeatures> _features = new HashSet<WindowFeatures>();

        internal bool HasContent { get; private set; }

        /// <summary>
        /// Turns a feature on; returns whether it is on.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId)
        {
            if (HasContent)
            {
                throw new InvalidOperationException("requestFeature() must be called before adding content");
            }
            _features.Add(featureId);
            return true;
        }

        internal void SetContent()
        {
            HasContent = true;
        }
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
        ActionBar = 8
    }
}
