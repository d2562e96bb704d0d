/*
 * Builds a list view row for one item of the current character: a position label, the item name
 * with its status, a Drop button, and an action button shown only for usable or equippable items.
 * The list reuses cells, so all per-item state comes from BindingContextChanged. That handler
 * stores the item, recomputes its position, and sets the action button's text and visibility. The
 * button handlers call into the character captured at construction to use, equip, unequip or
 * remove the item.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Helpers.Alerts;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL
{
    public class ItemCell : ViewCell
    {
        private readonly SfListView _listView;
        /// <summary>
        /// Set only in View_BindingContextChanged; null until the cell is bound.
        /// </summary>
        private Item _item;
        /// <summary>
        /// Read once from App.CurrentCharacter, so the cell keeps acting on that character even if
        /// the shared one changes later.
        /// </summary>
        private readonly Character _character;
        private readonly Button _actionButton;
        private readonly Label _positionLabel;
        private Label ItemText { get; }

        public ItemCell(SfListView listView)
        {
            _listView = listView;
            _character = App.CurrentCharacter;
            var stackLayout = new StackLayout();
            var innerStackLayout = new StackLayout();

            _positionLabel = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            innerStackLayout.Children.Add(_positionLabel);
            // Shows the 1-based Position that SetPositionLabels writes onto the item.
            _positionLabel.SetBinding(Label.TextProperty, "Position", BindingMode.OneWay);

            ItemText = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            var deleteButton = new Button
            {
                FontSize = 12,
                WidthRequest = 65,
            };
            _actionButton = new Button
            {
                FontSize = 12,
                WidthRequest = 65,
            };

            // Bind the data.
            ItemText.SetBinding(Label.TextProperty, "NameWithStatus", BindingMode.OneWay);
            _actionButton.SetBinding(Button.TextProperty, "ItemStatus");

            // Set up the delete button.
            deleteButton.Text = "Drop";
            // The red text color is applied only on iOS.
            if (Device.RuntimePlatform == "iOS")
            {
                deleteButton.TextColor = Color.Red;
            }

            deleteButton.Clicked += Delete_Clicked;

            // Set the layout.
            innerStackLayout.Orientation = StackOrientation.Horizontal;
            deleteButton.HorizontalOptions = LayoutOptions.EndAndExpand;
            ItemText.TextColor = Color.Default;
            innerStackLayout.Children.Add(ItemText);
            _actionButton.Clicked += _actionButton_Clicked;
            _actionButton.HorizontalOptions = LayoutOptions.End;
            // Stays hidden until the bound item turns out to be usable or equippable.
            _actionButton.IsVisible = false;

            innerStackLayout.Children.Add(deleteButton);
            innerStackLayout.Children.Add(_actionButton);

            stackLayout.Children.Add(innerStackLayout);
            // Does nothing at this point because no item is bound yet; the call that matters runs
            // in View_BindingContextChanged.
            SetPositionLabels();
            View = stackLayout;

            View.BindingContextChanged += View_BindingContextChanged;
        }

        /// <summary>
        /// Use items are consumed directly. For weapons, the button's current text rather than the
        /// item decides between equipping and unequipping, and the text is flipped to match.
        /// </summary>
        private void _actionButton_Clicked(object sender, System.EventArgs e)
        {
            var button = sender as Button;
            // Disabled while the character changes, so repeated taps are ignored until the handler
            // finishes.
            button.IsEnabled = false;

            if (_item.ItemStatus == ItemStatus.Use)
            {
                _character.UseItem(_item);
            }
            else if (button.Text == "Equip")
            {
                // Only one weapon may be equipped; if one is already equipped nothing changes, and
                // the alert is not awaited.
                if (_character.EquippedWeapon == null)
                {
                    button.Text = "Unequip";

                    _character.EquipWeapon(_item);
                }
                else
                {
                    UserInterfaceHelper.DisplayAlert("Unequip first", "You need to unequip your current weapon first", "OK");
                }
            }
            else
            {
                button.Text = "Equip";

                _character.UnequipWeapon();
            }

            button.IsEnabled = true;
        }

        private async void Delete_Clicked(System.Object sender, System.EventArgs e)
        {
            var button = sender as Button;

            button.IsEnabled = false;

            // An item with CanBeDropped false is refused before any confirmation is asked.
            if (!_item.CanBeDropped)
            {
                await UserInterfaceHelper.DisplayAlert("Cannot drop", "This is a quest item that cannot be dropped", "OK");
                button.IsEnabled = true;
                return;
            }
            bool formAnswer = await UserInterfaceHelper.DisplayAlert("Drop item", "Are you sure you want to drop (delete) this item? This action cannot be undone!", "Yes", "No");

            // Only a Yes answer removes the item; the button is re-enabled either way.
            if (formAnswer)
            {
                RemoveItem();
            }

            button.IsEnabled = true;
        }

        private void RemoveItem()
        {
            _character.RemoveItem(_item);
        }

        void View_BindingContextChanged(object sender, System.EventArgs e)
        {
            _item = ((BindableObject)sender).BindingContext as Item;
            SetPositionLabels();

            if (_item != null && (_item.ItemStatus == ItemStatus.Use || _item.ItemStatus == ItemStatus.Equip))
            {
                // "Unequip" for the equipped weapon, else the item's status. Setting the text
                // replaces the ItemStatus binding, so a reused cell sets it for every item.
                if (_item == _character.EquippedWeapon)
                {
                    _actionButton.Text = "Unequip";
                }
                else
                {
                    _actionButton.Text = _item.ItemStatus.ToString();
                }
                _actionButton.IsVisible = true;
                return;
            }

            _actionButton.IsVisible = false;
        }

        private void SetPositionLabels()
        {
            if (_item == null)
                return;

            // The position is the item's index in the list view's data source plus one, so the
            // third item gets 3. An item that is not found gets IndexOf -1 and therefore 0.
            _item.Position = _listView.DataSource.Items.IndexOf(_item) + 1;
        }
    }
}
