/*
 * Shows the current character's arrows, a button that opens coin management, and three tabs
 * listing weapons, backpack items and special items. Each list is bound to one of the character's
 * observable collections and can be reordered by holding and dragging an item. After a drop that
 * moves an item, and whenever an item row disappears, the stored positions of that item's
 * collection are recalculated. A caller can set Tcs to await the page. The page completes it when
 * it disappears, except when the disappearance comes from opening the coin management page.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class ItemsPage : ContentPage
    {
        private readonly Character _character;
        private bool AllowPushAsync { get; }
        public TaskCompletionSource<bool> Tcs { get; set; }
        /// <summary>
        /// Set just before the coin management modal is pushed. OnDisappearing then knows that this
        /// disappearance isn't the page being left.
        /// </summary>
        private bool NewPageButtonClicked { get; set; }


        /// <summary>
        /// Example: the player taps MANAGE, and the modal covers this page, so the flag is cleared
        /// and Tcs is left pending. When the player later leaves this page, the flag is false and
        /// Tcs is completed. The IsCompleted check keeps it from being set twice.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (NewPageButtonClicked)
            {
                NewPageButtonClicked = false;
            }
            else if (Tcs != null && !Tcs.Task.IsCompleted)
            {
                Tcs.SetResult(true);
            }
        }

        public ItemsPage(bool allowPushAsync = true)
        {
            AllowPushAsync = allowPushAsync;
            _character = App.CurrentCharacter;
            // Binding to the character lets the paths "Arrows", "WeaponsObs.Count" and the other
            // count paths below resolve and follow changes.
            BindingContext = _character;
            Title = "Items";
            Padding = new Thickness(15);
            var stackLayout = new StackLayout { Spacing = 15 };
            var gridCoins = new Grid();
            gridCoins.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridCoins.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridCoins.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridCoins.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridCoins.Children.Add(new Label() { Text = "COINS", FontSize = 18, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand }, 0, 0);
            gridCoins.Children.Add(new Label() { Text = "ARROWS", FontSize = 18, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand }, 1, 0);
            var buttonManage = new ButtonWithPadding { Text = "MANAGE" };
            buttonManage.Clicked += CoinManagementButton_Clicked;
            gridCoins.Children.Add(buttonManage, 0, 1);
            var labelArrows = new Label()
            { Text = _character.Arrows.ToString(), FontSize = 50, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand };
            gridCoins.Children.Add(labelArrows, 1, 1);
            labelArrows.SetBinding(Label.TextProperty, "Arrows");
            stackLayout.Children.Add(gridCoins);
            stackLayout.Children.Add(new Label() { FontSize = 16, Text = "Swipe to the side or tap the equipment type heading to switch between tabs. Tap item to view description. Hold and drag item to reorder." });
            // Positions are set up for all three collections before the lists are built, so the
            // stored order matches what the lists first show.
            _character.SetItemsPositions(_character.WeaponsObs);
            _character.SetItemsPositions(_character.BackpackObs);
            _character.SetItemsPositions(_character.SpecialItemsObs);
            // With UpdateSource set, a drop reorders the bound collection itself, not only the
            // view. The drag starts only after a long press, so that an ordinary tap opens the
            // description.
            var weapons = new SfListView
            {
                DragStartMode = DragStartMode.OnHold,
                DragDropController = { UpdateSource = true },
            };
            // The selection is cleared on every change so that no row stays highlighted. Taps are
            // handled through ItemTapped instead.
            weapons.SelectionChanged += (sender, e) => { weapons.SelectedItem = null; };
            weapons.ItemsSource = _character.WeaponsObs;
            weapons.ItemTemplate = new DataTemplate(() => { return new ItemCell(weapons); });
            weapons.HeaderTemplate = new DataTemplate(() => { return GetHeaderTemplate(StorageType.Weapon); });
            weapons.ItemTapped += Items_ItemTapped;
            weapons.ItemDragging += ListView_ItemDragging;
            weapons.ItemDisappearing += ListView_ItemDisappearing;
            var backpack = new SfListView
            {
                DragStartMode = DragStartMode.OnHold,
                DragDropController = { UpdateSource = true },
            };
            backpack.SelectionChanged += (sender, e) => { backpack.SelectedItem = null; };
            backpack.ItemsSource = _character.BackpackObs;
            backpack.ItemTemplate = new DataTemplate(() => { return new ItemCell(backpack); });
            backpack.HeaderTemplate = new DataTemplate(() => { return GetHeaderTemplate(StorageType.Backpack); });
            backpack.ItemTapped += Items_ItemTapped;
            backpack.ItemDragging += ListView_ItemDragging;
            backpack.ItemDisappearing += ListView_ItemDisappearing;
            // Only the backpack list has this live update mode set. The other two lists keep the
            // control's default.
            backpack.DataSource.LiveDataUpdateMode = Syncfusion.DataSource.LiveDataUpdateMode.AllowDataShaping;
            var specialItems = new SfListView
            {
                DragStartMode = DragStartMode.OnHold,
                DragDropController = { UpdateSource = true },
            };
            specialItems.SelectionChanged += (sender, e) => { specialItems.SelectedItem = null; };
            specialItems.ItemsSource = _character.SpecialItemsObs;
            specialItems.ItemTemplate = new DataTemplate(() => { return new ItemCell(specialItems); });
            specialItems.HeaderTemplate = new DataTemplate(() => { return GetHeaderTemplate(StorageType.Special); });
            specialItems.ItemTapped += Items_ItemTapped;
            specialItems.ItemDragging += ListView_ItemDragging;
            specialItems.ItemDisappearing += ListView_ItemDisappearing;
            // SelectedIndex 1 opens the Backpack tab first, and three visible headers keep all tab
            // titles on screen at once.
            var tabview = new SfTabView
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                MinimumHeightRequest = 200,
                Items =
                {
                    new SfTabItem
                    {
                        Title = "Weapons",
                        Content = weapons,
                         TitleFontColor = Color.White,
                         TitleFontSize = 18,
                         TitleFontAttributes = FontAttributes.Bold,
                    },
                    new SfTabItem
                    {
                        Title = "Backpack",
                        Content = backpack,
                        TitleFontColor = Color.White,
                         TitleFontSize = 18,
                         TitleFontAttributes = FontAttributes.Bold,
                    },
                    new SfTabItem
                    {
                        Title = "Special Items",
                        Content = specialItems,
                        TitleFontColor = Color.White,
                         TitleFontSize = 18,
                         TitleFontAttributes = FontAttributes.Bold,
                    }
                },
                SelectedIndex = 1,
                VisibleHeaderCount = 3
            };
            stackLayout.Children.Add(tabview);
            Content = stackLayout;
        }

        private void Items_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Tapped data that isn't an Item is ignored. Otherwise the item's name with status and
            // its description are shown in an alert.
            var item = e.ItemData as Item;
            if (item != null)
            {
                LoneWolf.Helpers.Alerts.UserInterfaceHelper.DisplayAlert(item.NameWithStatus, item.Description, "Return");
            }
        }

        private StackLayout GetHeaderTemplate(StorageType storageType)
        {
            var stackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
            };
            var labelCurrent = new Label()
            {
                TextColor = Color.White,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            };
            var labelMax = new Label()
            {
                TextColor = Color.White,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            };
            // The current count is bound, so it follows additions and removals. The maximum is
            // fixed text: 2 for weapons and 12 for special items.
            switch (storageType)
            {
                case StorageType.Weapon:
                    labelMax.Text = "/ 2";
                    labelCurrent.SetBinding(Label.TextProperty, "WeaponsObs.Count");
                    break;
                case StorageType.Special:
                    labelMax.Text = "/ 12";
                    labelCurrent.SetBinding(Label.TextProperty, "SpecialItemsObs.Count");
                    break;
                case StorageType.Backpack:
                    // The backpack capacity is read once when the header is built, unlike the
                    // count next to it, which is bound.
                    labelMax.Text = $"/ {App.CurrentCharacter.BackpackCapacity}";
                    labelCurrent.SetBinding(Label.TextProperty, "BackpackObs.Count");
                    break;
            }
            stackLayout.Children.Add(labelCurrent);
            stackLayout.Children.Add(labelMax);
            return stackLayout;
        }

        private async void CoinManagementButton_Clicked(object sender, EventArgs e)
        {
            // The flag has to be set before the push, because pushing the modal raises
            // OnDisappearing on this page.
            NewPageButtonClicked = true;
            var button = sender as Button;
            button.IsEnabled = false;
            // The button stays disabled until the push task finishes, which blocks a second tap
            // from stacking another modal.
            await Navigation.PushModalAsync(new CurrencyManagementPage());
            button.IsEnabled = true;
        }

        private async void ListView_ItemDragging(object sender, ItemDraggingEventArgs e)
        {
            // Only a completed drop that changed the index triggers a recalculation. Positions are
            // updated after a 100 ms delay rather than inside the drop event.
            if (e.Action == DragAction.Drop && e.OldIndex != e.NewIndex)
            {
                await Task.Delay(100);
                TrySetItemsPositions(e.ItemData);
            }
        }

        /// <summary>
        /// Rows leaving the view also trigger a recalculation of their collection's positions.
        /// </summary>
        private void ListView_ItemDisappearing(object sender, ItemDisappearingEventArgs e)
        {
            TrySetItemsPositions(e.ItemData);
        }

        /// <summary>
        /// Picks the collection matching the item's storage type. Non-Item data, and any storage
        /// type other than the three listed, changes nothing.
        /// </summary>
        private void TrySetItemsPositions(object itemData)
        {
            var item = itemData as Item;
            if (item != null)
            {
                switch (item.StorageType)
                {
                    case StorageType.Weapon:
                        _character.SetItemsPositions(_character.WeaponsObs);
                        break;
                    case StorageType.Backpack:
                        _character.SetItemsPositions(_character.BackpackObs);
                        break;
                    case StorageType.Special:
                        _character.SetItemsPositions(_character.SpecialItemsObs);
                        break;
                }
            }
        }
    }
}
