using System;

namespace LoneWolf.Droid.Helpers
{
    /// <summary>
    /// Class for double extension.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Clamp double in range (min - max).
        /// </summary>
        public static double Clamp(this double self, double min, double max)
        {
            // If min is greater than max, the result is always max.
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
