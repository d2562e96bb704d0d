/*
 * Builds a modal page that lists the current character's items grouped by storage type and lets
 * the player either remove items to meet a required count, sell them for a fixed price per type,
 * or offer them for endurance. The mode comes from which of the three dictionaries passed in is
 * non-null. Each button click changes the character at once. The caller awaits the
 * TaskCompletionSource, which the page completes when it closes. In removal mode the page can't be
 * left by the return button or the back button, so it closes only once the required removals are
 * done.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class ItemRemovalPage : ContentPage
    {
        private readonly TaskCompletionSource<bool> _tcs;
        private readonly List<Item> _items;
        /// <summary>
        /// Non-null puts the page into mandatory removal mode and takes precedence over prices and
        /// endurance. It maps each storage type to how many items must be removed. It is read with
        /// the indexer, so it needs an entry for every storage type present in the item list.
        /// </summary>
        private readonly Dictionary<StorageType, int> _minimalAmount;
        private readonly Dictionary<StorageType, int> _prices;
        private readonly Dictionary<StorageType, int> _enduranceRestoration;
        private readonly Character _cha;
        private readonly List<ItemButton> _itemButtons;
        /// <summary>
        /// Used only when RemoveAllAmounts is false: a single count of removals across all types,
        /// compared against the quota of whichever type the player picks first.
        /// </summary>
        private int _counter;
        private CurrencyTypes PricesCurrency { get; }
        private bool RemoveAllAmounts { get; }
        /// <summary>
        /// Per-type removal counts used when RemoveAllAmounts is true. CreateItemsList seeds them
        /// to 0 only for storage types that actually appear in the item list.
        /// </summary>
        private Dictionary<StorageType, int> RemovedAmount { get; }

        public ItemRemovalPage(List<Item> items, Dictionary<StorageType, int> minimalAmount, 
            Dictionary<StorageType, int> prices, Dictionary<StorageType, int> enduranceRestoration, 
            TaskCompletionSource<bool> tcs, CurrencyTypes pricesCurrency, bool removeAllAmounts)
        {
            _counter = 0;
            _tcs = tcs;
            _items = items;
            _minimalAmount = minimalAmount;
            _prices = prices;
            _enduranceRestoration = enduranceRestoration;
            _cha = App.CurrentCharacter;
            _itemButtons = new List<ItemButton>();
            PricesCurrency = pricesCurrency;
            RemoveAllAmounts = removeAllAmounts;
            RemovedAmount = new Dictionary<StorageType, int>();
            Title = " Manage Items";
            Padding = new Thickness(20);
            var scrollView = new ScrollView
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };
            var stackLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 15 };
            CreateItemsList(stackLayout);
            var buttonReturn = new ButtonWithPadding { Text = "RETURN", HorizontalOptions = LayoutOptions.Center };
            buttonReturn.Clicked += ReturnButton_Clicked;
            // In removal mode the return button is left out, so the quota check in Remove_Clicked
            // is the only way out other than a blocked back button.
            if (_minimalAmount == null)
            {
                stackLayout.Children.Add(buttonReturn);
            }
            scrollView.Content = stackLayout;
            Content = scrollView;
        }

        private void CreateItemsList(StackLayout mainLayout)
        {
            // GroupBy keeps the order in which each storage type first appears in the list. That
            // gives one bold heading per type, followed by that type's items.
            foreach (var itemTypeGroup in _items.GroupBy(it => it.StorageType))
            {
                RemovedAmount[itemTypeGroup.Key] = 0;
                mainLayout.Children.Add(new Label
                {
                    Text = itemTypeGroup.Key.StringValueOf(),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                });

                foreach (var gearInItemGroup in itemTypeGroup)
                {
                    var itemLayout = new StackLayout();
                    var itemRowLayout = new StackLayout();
                    var labelItemName = new Label();
                    var itemButton = new ItemButton(gearInItemGroup);
                    labelItemName.Text = gearInItemGroup.Name;
                    itemRowLayout.Orientation = StackOrientation.Horizontal;
                    labelItemName.TextColor = Color.FromHex("#f35e20");
                    itemRowLayout.Children.Add(labelItemName);

                    // The checks run in order of precedence: removal, then selling, then offering.
                    // If all three dictionaries are null, the button gets no text and no handler.
                    if (_minimalAmount != null)
                    {
                        itemButton.Text = "REMOVE";
                        itemButton.Clicked += Remove_Clicked;
                    }
                    else if (_prices != null)
                    {
                        itemButton.Text = $"SELL FOR {_prices[gearInItemGroup.StorageType]} {PricesCurrency.StringValueOf()}";
                        itemButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                        itemButton.Clicked += Sell_Clicked;
                    }
                    else if (_enduranceRestoration != null)
                    {
                        itemButton.Text = "OFFER";
                        itemButton.Clicked += Offer_Clicked;
                    }
                    itemButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                    // Every button is kept here so that Remove_Clicked can enable or disable whole
                    // groups by the storage type of their item.
                    _itemButtons.Add(itemButton);
                    itemRowLayout.Children.Add(itemButton);
                    itemLayout.Children.Add(itemRowLayout);
                    mainLayout.Children.Add(itemLayout);
                }
            }
        }

        private void ReturnButton_Clicked(object sender, System.EventArgs e)
        {
            // The modal is popped without awaiting and the result is set straight away, so the
            // awaiting caller may resume before the pop finishes. A second tap before the pop
            // completes finds the result set and does nothing.
            if (!_tcs.Task.IsCompleted)
            {
                Navigation.PopModalAsync();
                _tcs.SetResult(true);
            }
        }

        private void Remove_Clicked(object sender, System.EventArgs e)
        {
            var itemButton = sender as ItemButton;
            itemButton.IsEnabled = false;
            _cha.RemoveItem(itemButton.Item);
            itemButton.Text = "REMOVED";

            // Example: the quotas are Weapon 1 and Backpack 2. The first weapon removed reaches 1,
            // so all weapon buttons are disabled. Backpack is still at 0 of 2, so the page stays
            // open. After the second backpack item is removed, every quota is met and the page
            // closes.
            if (RemoveAllAmounts)
            {
                RemovedAmount[itemButton.Item.StorageType]++;
                if (RemovedAmount[itemButton.Item.StorageType] == _minimalAmount[itemButton.Item.StorageType])
                {
                    var buttonsToDisable = _itemButtons.Where(it => it.Item.StorageType == itemButton.Item.StorageType);
                    foreach (var button in buttonsToDisable)
                    {
                        button.IsEnabled = false;
                    }
                }
                if (AllMinimalAmountsDone())
                {
                    Navigation.PopModalAsync();
                    _tcs.SetResult(true);
                }
            }
            else
            {
                // Example: the quotas are Weapon 1 and Backpack 2. The first tap is on a backpack
                // item, which disables every weapon button and locks the choice to backpack. A
                // second backpack tap makes the counter 2, which equals the backpack quota, so the
                // page closes.
                _counter++;
                if (_counter == 1)
                {
                    var buttonsToDisable = _itemButtons.Where(it => it.Item.StorageType != itemButton.Item.StorageType);
                    foreach (var button in buttonsToDisable)
                    {
                        button.IsEnabled = false;
                    }
                }
                if (_counter == _minimalAmount[itemButton.Item.StorageType])
                {
                    Navigation.PopModalAsync();
                    _tcs.SetResult(true);
                }
            }
        }

        private bool AllMinimalAmountsDone()
        {
            foreach (var pair in _minimalAmount)
            {
                // A type with a quota but no entry in RemovedAmount has no items shown, so it is
                // skipped rather than blocking completion forever.
                if (RemovedAmount.ContainsKey(pair.Key) && RemovedAmount[pair.Key] < pair.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private void Sell_Clicked(object sender, System.EventArgs e)
        {
            var itemButton = sender as ItemButton;
            itemButton.IsEnabled = false;
            _cha.RemoveItem(itemButton.Item);
            // The type's price is credited in the page's currency. Selling has no limit, and the
            // page stays open until return or back is used.
            _cha.ChangeCoinsAmmount(_prices[itemButton.Item.StorageType], PricesCurrency);
            itemButton.Text = "SOLD";
        }

        private void Offer_Clicked(object sender, System.EventArgs e)
        {
            var itemButton = sender as ItemButton;
            itemButton.IsEnabled = false;
            _cha.RemoveItem(itemButton.Item);
            _cha.RestoreEndurance(_enduranceRestoration[itemButton.Item.StorageType]);
            itemButton.Text = "OFFERED";
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the hardware back press. In the other modes the awaiting caller
            // is released first, and then the default back handling closes the page.
            if (_minimalAmount != null)
            {
                return true;
            }
            _tcs.SetResult(true);
            return base.OnBackButtonPressed();
        }
    }
}
