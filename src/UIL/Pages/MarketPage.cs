/*
 * Shows a modal market where the character takes free items or buys priced ones, with an optional
 * row for arrows and an optional sell button. Each purchase is charged in a currency chosen from
 * those the character can afford. After every change, RefreshButtons re-checks which buttons can
 * still be used. A button's text "ADDED" or "BOUGHT" marks it as done, and both the refresh and
 * the return check rely on that marker. The caller awaits _taskCompletionSource, which is
 * completed only when the page is left through the Return button, because the hardware back button
 * is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.BL;
using LoneWolf.Helpers.Alerts;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class MarketPage : ContentPage
    {
        /// <summary>
        /// Set to true just before the page pops itself; a caller awaiting its task resumes then.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource;
        /// <summary>
        /// When false, the page cannot be left while any item button is still not done.
        /// </summary>
        private readonly bool _canReturn;
        private readonly Character _character;
        private List<Item> Items { get; }
        private List<ItemButton> ItemButtons { get; }
        private ArrowsButton ArrowsButton { get; set; }
        /// <summary>
        /// Element 0 goes to the ArrowsButton constructor first, and element 1 is the arrow price;
        /// null means no arrows row is shown.
        /// </summary>
        private List<int> ArrowsCountPrice { get; }
        /// <summary>
        /// Zero means no limit on how many items may be taken, as checked in RefreshButtons.
        /// </summary>
        private int MaxItems { get; }
        /// <summary>
        /// Counts items successfully taken through AddItem; arrows from the arrows row are not
        /// counted.
        /// </summary>
        private int ItemCounter { get; set; }

        private List<CurrencyTypes> UsableCurrencies { get; }

        public MarketPage(
            TaskCompletionSource<bool> taskCompletionSource,
            List<Item> items,
            List<int> arrowsCountPrice,
            bool canReturn,
            ItemRemovalButton sellButton,
            int maxItems = 0,
            Character character = null,
            List<CurrencyTypes> usableCurrencies = null
        )
        {
            _taskCompletionSource = taskCompletionSource;
            _canReturn = canReturn;
            ItemCounter = 0;
            MaxItems = maxItems;
            ArrowsCountPrice = arrowsCountPrice;
            ItemButtons = new List<ItemButton>();
            // Defaults to Gold Crowns only. Element 0 is used as the fallback display currency, so
            // the list must not be empty.
            UsableCurrencies = usableCurrencies ?? new List<CurrencyTypes> {CurrencyTypes.GoldCrowns};

            Items = items;

            _character = character ?? App.CurrentCharacter;

            Title = " Manage Items";

            Padding = new Thickness(20, 20, 20, 20);

            var mainScrollView = new ScrollView()
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };

            var mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            mainLayout.Children.Add(new Label()
            {
                Text = "ITEMS AVAILABLE",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            });

            var modifyEquipmentButton = new ButtonWithPadding
            {
                Text = "MODIFY CURRENT EQUIPMENT",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            modifyEquipmentButton.Clicked += ModifyEquipmentButton_Clicked;

            mainLayout.Children.Add(modifyEquipmentButton);

            if (sellButton != null)
            {
                // The sell button stays disabled after the removal page closes; RefreshButtons
                // only updates the item and arrow buttons.
                sellButton.Clicked += async (sender, args) =>
                {
                    ItemRemovalButton button = sender as ItemRemovalButton;

                    // Disabled before the removal page opens so that a second tap cannot open
                    // another one.
                    button.IsEnabled = false;

                    await ItemRemovalAsync(button);

                    // Selling changes the character's coins, so affordability is recomputed.
                    RefreshButtons();
                };

                mainLayout.Children.Add(sellButton);
            }

            // Item rows are added after the modify and sell buttons and before Return, which sets
            // their order on screen.
            CreateItemList(mainLayout);

            Button returnButton = new ButtonWithPadding
            {
                Text = "RETURN",
                HorizontalOptions = LayoutOptions.Center,
            };
            returnButton.Clicked += ReturnButton_Clicked;

            mainLayout.Children.Add(returnButton);

            mainScrollView.Content = mainLayout;

            Content = mainScrollView;
        }

        /// <summary>
        /// Opens the equipment page so the player can make room. The button is re-enabled once the
        /// push finishes, not when that page closes.
        /// </summary>
        private async void ModifyEquipmentButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;

            button.IsEnabled = false;

            await Navigation.PushModalAsync(new ItemsPage(false));

            button.IsEnabled = true;
        }

        private void CreateItemList(StackLayout mainLayout)
        {
            foreach (var item in Items)
            {
                var itemContainer = new StackLayout();

                var buttonAddContainer = new StackLayout();

                var itemLabel = new Label();

                var button = new ItemButton(item);

                // For an item named Sword with description "+1", the label reads "Sword (+1)";
                // with no description it is just "Sword".
                itemLabel.Text = item.Name + (
                                     !string.IsNullOrEmpty(item.Description)
                                         ? $" ({item.Description})"
                                         : ""
                                 );

                buttonAddContainer.Orientation = StackOrientation.Horizontal;
                itemLabel.TextColor = Color.FromHex("#f35e20");

                buttonAddContainer.Children.Add(itemLabel);

                button.Clicked += ItemButton_Clicked;

                button.HorizontalOptions = LayoutOptions.EndAndExpand;

                if (item.Price == 0)
                {
                    button.Text = "Take";
                }
                else
                {
                    // The list holds the names of the usable currencies the character can cover
                    // the price with. It is empty when none can.
                    button.CanPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(_character, item.Price, UsableCurrencies);
                   
                    if (button.CanPayInCurrencies.Count == 0)
                    {
                        button.IsEnabled = false;
                        // With no affordable currency, the price is still shown in the first
                        // usable currency, divided by that currency's exchange rate. For example,
                        // a price of 20 at a rate of 10 shows as 2.
                        button.Text = $"{item.Price / CurrencyHelper.GetCurrencyExchangeRate(UsableCurrencies[0])} {EnumUtils.StringValueOf(UsableCurrencies[0])}";
                    }
                    else
                    {
                        // The price is shown in the first affordable currency, after converting
                        // the name back to the enum to get its exchange rate.
                        button.Text =
                            $"{item.Price / CurrencyHelper.GetCurrencyExchangeRate((CurrencyTypes) EnumUtils.EnumValueOf(button.CanPayInCurrencies[0], typeof(CurrencyTypes)))} {button.CanPayInCurrencies[0]}";
                    }
                }

                ItemButtons.Add(button);

                buttonAddContainer.Children.Add(button);

                itemContainer.Children.Add(buttonAddContainer);

                mainLayout.Children.Add(itemContainer);
            }

            if (ArrowsCountPrice != null)
            {
                var itemContainer = new StackLayout();

                var buttonAddContainer = new StackLayout();

                var itemLabel = new Label();

                var arrowsButton = new ArrowsButton(ArrowsCountPrice.ElementAt(0), ArrowsCountPrice.ElementAt(1));

                itemLabel.Text = "Arrows";

                buttonAddContainer.Orientation = StackOrientation.Horizontal;
                itemLabel.TextColor = Color.FromHex("#f35e20");

                buttonAddContainer.Children.Add(itemLabel);
                
                arrowsButton.Clicked += AddArrow_Clicked;

                arrowsButton.HorizontalOptions = LayoutOptions.EndAndExpand;

                var price = ArrowsCountPrice.ElementAt(1);

                if (price == 0)
                {
                    arrowsButton.Text = $"Take ({arrowsButton.ArrowsRemaining} remaining)";
                }
                else
                {
                    arrowsButton.CanPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(_character, price, UsableCurrencies);
                   
                    if (arrowsButton.CanPayInCurrencies.Count == 0)
                    {
                        arrowsButton.IsEnabled = false;
                        arrowsButton.Text =
                            $"{price / CurrencyHelper.GetCurrencyExchangeRate(UsableCurrencies[0])} {EnumUtils.StringValueOf(UsableCurrencies[0])} ({arrowsButton.ArrowsRemaining} remaining)";
                    }
                    else
                    {
                        arrowsButton.Text =
                            $"{price / CurrencyHelper.GetCurrencyExchangeRate((CurrencyTypes) EnumUtils.EnumValueOf(arrowsButton.CanPayInCurrencies[0], typeof(CurrencyTypes)))} {arrowsButton.CanPayInCurrencies[0]} ({arrowsButton.ArrowsRemaining} remaining)";
                    }
                }

                // Kept so that RefreshButtons can re-check the arrow price after other purchases.
                ArrowsButton = arrowsButton;

                buttonAddContainer.Children.Add(arrowsButton);

                itemContainer.Children.Add(buttonAddContainer);

                mainLayout.Children.Add(itemContainer);
            }
        }

        /// <summary>
        /// Adds one arrow per tap. The arrow is added before payment, so cancelling the currency
        /// choice has to take it back off.
        /// </summary>
        private async void AddArrow_Clicked(object sender, EventArgs e)
        {
            var button = sender as ArrowsButton;

            button.IsEnabled = false;

            // Arrows are added only while the count is below capacity.
            if (_character.MaxArrowCapacity > _character.Arrows)
            {
                _character.Arrows += 1;
                if (button.ArrowPrice != 0)
                {
                    string chosenCurrency;

                    // With more than one affordable currency the player is asked which to use;
                    // otherwise the only one is used.
                    if (button.CanPayInCurrencies.Count > 1)
                    {
                        chosenCurrency = await CurrencyHelper.ChooseCurrencyAlert(button.CanPayInCurrencies);

                        if (string.IsNullOrEmpty(chosenCurrency))
                        {
                            _character.Arrows -= 1;

                            button.IsEnabled = true;

                            return;
                        }
                    }
                    else
                    {
                        chosenCurrency = button.CanPayInCurrencies[0];
                    }

                    var chosenCurrencyType = (CurrencyTypes)EnumUtils.EnumValueOf(chosenCurrency, typeof(CurrencyTypes));

                    // Charges the price, given in the base unit, converted against the chosen
                    // currency.
                    _character.ChangeCoinsAmmountConvert(-1 * button.ArrowPrice, chosenCurrencyType);
                }
            }
            else
            {
                // The button is enabled again after the alert, so arrows can be taken once there is
                // room.
                await DisplayAlert("Not enough space", "You are carrying the maximum number of arrows", "OK");

                button.IsEnabled = true;

                return;
            }

            // Only reached after an arrow was actually added, whether free or paid.
            button.ArrowsRemaining--;

            if (button.ArrowsRemaining == 0)
            {
                button.Text = $"None remaining";
                button.IsEnabled = false;
            }
            else
            {
                if (button.ArrowPrice == 0)
                {
                    button.Text = $"Take ({button.ArrowsRemaining} arrows remaining)";
                }
                else
                {
                    // Shows the price in the first currency the character can still afford,
                    // falling back to the first usable currency when none is affordable.
                    var shownCurrency = CurrencyHelper.CanPayInCurrencies(_character, button.ArrowPrice, UsableCurrencies).DefaultIfEmpty(UsableCurrencies[0]).First();
                    button.Text = $"{button.ArrowPrice / CurrencyHelper.GetCurrencyExchangeRate(shownCurrency)} {EnumUtils.StringValueOf(shownCurrency)} ({button.ArrowsRemaining} remaining)";
                }
            }

            if (button.ArrowPrice == 0)
            {
                // A free arrow stays available while any remain.
                button.IsEnabled = button.ArrowsRemaining != 0;
            }
            else
            {
                button.CanPayInCurrencies =
                    CurrencyHelper.CanPayInCurrenciesString(_character, button.ArrowPrice, UsableCurrencies);

                // A paid arrow needs both an affordable currency and at least one remaining.
                button.IsEnabled = button.CanPayInCurrencies.Count != 0 && button.ArrowsRemaining != 0;
            }

            // Paying for arrows may leave too little for other items.
            RefreshButtons();
        }

        /// <summary>
        /// Closes the market after checking whether items are left, and asks for confirmation when
        /// leaving them behind is allowed.
        /// </summary>
        private async void ReturnButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;

            button.IsEnabled = false;

            var noRemaingItems = true;

            foreach (var itemButton in ItemButtons)
            {
                // Every button not marked done counts as remaining, including one disabled because
                // it cannot be afforded.
                if (itemButton.Text != "ADDED" && itemButton.Text != "BOUGHT")
                {
                    noRemaingItems = false;
                }
            }

            if (!noRemaingItems && !_canReturn)
            {
                await UserInterfaceHelper.DisplayAlert("Cannot Return", "You must take all items before returning.", "OK");
                button.IsEnabled = true;

                return;
            }

            if (!noRemaingItems)
            {
                // The player's answer is reused as the flag that decides whether to close.
                noRemaingItems = await UserInterfaceHelper.DisplayAlert("Return", "Are you sure you want to return to the section page? After you return cannot access these items anymore!", "Yes", "No");
            }

            if (noRemaingItems)
            {
                // Completed before popping, and only on this path, so the awaiting caller learns
                // that the market ended.
                _taskCompletionSource.SetResult(true);
             
                await Navigation.PopModalAsync();
            }
            else
            {
                button.IsEnabled = true;
            }
        }

        private void ItemButton_Clicked(object sender, EventArgs e)
        {
            AddItem(sender as ItemButton);
        }

        /// <summary>
        /// The currency is chosen before anything is added, so cancelling leaves the character
        /// unchanged. Payment is taken only after the item has been added successfully.
        /// </summary>
        private async void AddItem(ItemButton button)
        {
            var item = button.Item;

            button.IsEnabled = false;

            bool added;
            string chosenCurrency = null;

            if (item.Price != 0)
            {
                if (button.CanPayInCurrencies.Count > 1)
                {
                    chosenCurrency = await CurrencyHelper.ChooseCurrencyAlert(button.CanPayInCurrencies);

                    if (string.IsNullOrEmpty(chosenCurrency))
                    {
                        button.IsEnabled = true;

                        return;
                    }
                }
                else
                {
                    chosenCurrency = button.CanPayInCurrencies[0];
                }
            }

            // An item whose name contains "Arrows" must start with its count. For example, "6
            // Arrows" gives 6, which is added to the arrow total and capped at capacity. With 8
            // arrows and a capacity of 10, the result is 10, and it still counts as added.
            if (item.Name.Contains("Arrows"))
            {
                var currentArrowCapacity = _character.MaxArrowCapacity;
                var arrowsOnItem = int.Parse(item.Name.Split(' ')[0]);

                _character.Arrows = currentArrowCapacity >= (_character.Arrows + arrowsOnItem)
                    ? (_character.Arrows + arrowsOnItem)
                    : currentArrowCapacity;

                added = true;
            }
            else
            {
                added = _character.AddItem(item);
            }

            // The failure message depends on the item's storage type.
            if (!added && item.StorageType == StorageType.Backpack)
            {
                await DisplayAlert("Not enough space", $"You are carrying the maximum number of backpack items ({_character.BackpackCapacity})", "OK");

                button.IsEnabled = true;

                return;
            }

            if (!added && item.StorageType == StorageType.Special)
            {
                await DisplayAlert("Not enough space", "You are carrying the maximum number of special items (12)", "OK");

                button.IsEnabled = true;

                return;
            }

            // Any failed item that is neither backpack nor special is reported as a weapon.
            if (!added)
            {
                await DisplayAlert("Not enough space", "You are carrying the maximum number of weapons (2)", "OK");

                button.IsEnabled = true;

                return;
            }

            // Counted before RefreshButtons so that a MaxItems limit takes effect at once.
            ItemCounter++;

            if (item.Price != 0)
            {
                var chosenCurrencyType = (CurrencyTypes)EnumUtils.EnumValueOf(chosenCurrency, typeof(CurrencyTypes));

                _character.ChangeCoinsAmmountConvert(-1 * item.Price, chosenCurrencyType);
            }

            // This text is the marker that RefreshButtons and the Return check use to treat the
            // item as done.
            button.Text = button.Item.Price == 0 ? "ADDED" : "BOUGHT";

            RefreshButtons();
        }

        private void RefreshButtons()
        {
            // Buttons already marked done are skipped, so they stay disabled.
            foreach (var itemButton in ItemButtons.Where(itemButton =>
                itemButton.Text != "ADDED" && itemButton.Text != "BOUGHT"))
            {
                // Each button needs a usable currency that covers its price; with a maximum set,
                // the count of taken items must also be below it (zero means no limit).
                itemButton.CanPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(_character, itemButton.Item.Price, UsableCurrencies);
                if (MaxItems != 0)
                {
                    itemButton.IsEnabled = ItemCounter < MaxItems && itemButton.CanPayInCurrencies.Count != 0;
                }
                else
                {
                    itemButton.IsEnabled = itemButton.CanPayInCurrencies.Count != 0;
                }
            }

            // A purchase may leave too little for the arrows, or a sale enough for them.
            if (ArrowsButton != null && ArrowsButton.ArrowPrice != 0 && ArrowsButton.ArrowsRemaining != 0)
            {
                ArrowsButton.CanPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(_character, ArrowsButton.ArrowPrice, UsableCurrencies);
                ArrowsButton.IsEnabled = ArrowsButton.CanPayInCurrencies.Count != 0;
            }
        }

        /// <summary>
        /// Opens the removal page with the button's settings and hands it tcs. The push is not
        /// awaited; the returned task completes when the removal page sets the result.
        /// </summary>
        public Task<bool> ItemRemovalAsync(ItemRemovalButton button)
        {
            var tcs = new TaskCompletionSource<bool>();

            var removalPage = new ItemRemovalPage(button.Items, button.MinimalAmount, button.Prices, button.EnduranceRestoration, tcs, button.PricesCurrency, button.RemoveAllAmounts);

            Navigation.PushModalAsync(removalPage);

            return tcs.Task;
        }

        /// <summary>
        /// Returning true swallows the hardware back button, so the page can only be left through
        /// Return, which completes the task source.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
