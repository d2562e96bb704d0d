using System.Collections.Generic;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.Helpers;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class ItemRemovalButton : ButtonWithPadding
    {
        /* Items: list of items from which to choose from
         * minimalAmount: the minimum amount of a given item that needs to be present in order to display this button (per storage type)
         * */
        public List<Item> Items;
        /// <summary>
        /// Keyed by storage type; the button is shown only where each type holds at least this many
        /// of the item.
        /// </summary>
        public Dictionary<StorageType, int> MinimalAmount;
        /// <summary>
        /// Prices and EnduranceRestoration are keyed by storage type like MinimalAmount; prices
        /// default to Gold Crowns.
        /// </summary>
        public Dictionary<StorageType, int> Prices;
        public Dictionary<StorageType, int> EnduranceRestoration;
        public CurrencyTypes PricesCurrency { get; set; }

        /* If false, only one of the items will be removed
         * If true, the selected ammount will be removed from all items (e.g. all Healing Potions = 18)
         */
        public bool RemoveAllAmounts { get; set; }

        public ItemRemovalButton(
                List<Item> items, 
                Dictionary<StorageType, int> minimalAmount, 
                Dictionary<StorageType, int> prices = null, 
                Dictionary<StorageType, int> enduranceRestoration = null) : base()
        {
            Items = items;
            MinimalAmount = minimalAmount;
            Prices = prices;
            EnduranceRestoration = enduranceRestoration;
            PricesCurrency = CurrencyTypes.GoldCrowns;
        }
    }
}
