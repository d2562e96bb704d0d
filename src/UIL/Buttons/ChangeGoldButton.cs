/*
 * A padded button that carries a signed amount to change and the currencies that the change may
 * apply to.
 */
using System.Collections.Generic;

using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.Helpers;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class ChangeGoldButton : ButtonWithPadding
    {
        public int ValueChange;
        public List<CurrencyTypes> Currencies;

        public ChangeGoldButton(int valueChange, List<CurrencyTypes> currencies = null) : base()
        {
            // A null list falls back to a list holding only Gold Crowns, so Currencies is never
            // null right after construction.
            Currencies = (currencies == null) ? new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns } : currencies;
            ValueChange = valueChange;
        }
    }
}
