/*
 * A padded button that names an item and the storage it sits in, for removal or for sale at a
 * price in a chosen currency.
 */
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class RemoveItemButton : ButtonWithPadding
    {
        public string ItemName;
        public StorageType StorageType;

        /// <summary>
        /// The constructor does not set this, so it stays 0 unless a caller assigns it.
        /// </summary>
        public int SellPrice;
        public CurrencyTypes SellPriceCurrency { get; set; }

        public RemoveItemButton(string itemName, StorageType storageType) : base()
        {
            ItemName = itemName;
            StorageType = storageType;
            // The currency defaults to Gold Crowns.
            SellPriceCurrency = CurrencyTypes.GoldCrowns;
        }
    }
}
