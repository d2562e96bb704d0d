/*
 * A padded button labelled CHOOSE ITEMS that carries a market's item list, an optional price list
 * for arrows, the usable currencies, a bulk price, and an optional linked sell button.
 */
using System.Collections.Generic;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.Helpers;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class MarketButton : ButtonWithPadding
    {
        public List<Item> Items;
        public List<int> ArrowsCountPrice;
        public List<CurrencyTypes> UsableCurrencies { get; set; }
        public int BulkPrice { get; set; }
        /// <summary>
        /// Returns are allowed unless a caller turns this off.
        /// </summary>
        public bool CanReturn { get; set; } = true;

        public ItemRemovalButton SellButton { get; set; }

        /// <summary>
        /// Every constructor chains here, so the label is always set.
        /// </summary>
        public MarketButton() : base()
        {
            Text = "CHOOSE ITEMS";
        }

        public MarketButton(List<Item> items) : this()
        {
            Items = items;
            // Setting this to null marks a market that sells no arrows; the two-list form supplies
            // the prices instead.
            ArrowsCountPrice = null;
        }

        public MarketButton(List<Item> items, List<int> arrowsCountPrice) : this()
        {
            Items = items;
            ArrowsCountPrice = arrowsCountPrice;
        }
    }
}
