/*
 * A slider that also carries the currency it adjusts and the label where its amount is shown;
 * updating that label is left to the code that handles its changes.
 */
using Xamarin.Forms;

using LoneWolf.Droid.Helpers;

namespace LoneWolf.Droid.UIL.Controls
{
    public class CurrencySlider : Slider
    {
        public CurrencyTypes Currency { get; set; }
        public Label AmmountLabel { get; set; }

        public CurrencySlider() : base() { }
        /// <summary>
        /// The range and starting value go to the base Slider; the label is only stored here.
        /// </summary>
        public CurrencySlider(double min, double max, double value, CurrencyTypes currency, Label ammountLabel) : base(min, max, value)
        {
            Currency = currency;
            AmmountLabel = ammountLabel;
        }
    }
}
