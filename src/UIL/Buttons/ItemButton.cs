/*
 * A padded button tied to one item, with the currencies accepted for it and a chosen flag that the
 * caller toggles.
 */
using System.Collections.Generic;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class ItemButton : ButtonWithPadding
    {
        public Item Item { get; set; }
        public List<string> CanPayInCurrencies { get; set; }
        public bool IsChosen { get; set; }

        public ItemButton(Item item) : base()
        {
            Item = item;
            // Starts with an empty currency list rather than null, so callers can add to it
            // straight away.
            CanPayInCurrencies = new List<string>();
        }
    }
}
