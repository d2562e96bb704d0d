/*
 * Lets the player lower the balance of each currency they hold. For every CurrencyTypes value with
 * a non-zero balance it adds a label and a slider from 0 to that balance, starting at the full
 * amount. Each slider move writes the rounded value straight into the matching property of
 * App.CurrentCharacter, so changes take effect at once and Save only closes the modal page.
 * Balances can only go down here, because each slider's maximum is the balance the page was opened
 * with. The hardware back button is swallowed.
 */
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using System;
using System.Linq;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class CurrencyManagementPage : ContentPage
    {
        /// <summary>
        /// Captured once when the page is built; every slider handler writes into this same
        /// instance.
        /// </summary>
        private BL.Character CurrentCharacter { get; }

        public CurrencyManagementPage()
        {
            CurrentCharacter = App.CurrentCharacter;
            Title = " Coins management";
            Padding = new Thickness(20, 20, 20, 20);

            var captionLabel = new Label()
            {
                Text = "Manage coins:",
                FontSize = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var scrollView = new ScrollView { BackgroundColor = Color.Transparent };
            var contentLayout = new StackLayout() { Spacing = 15 };
            contentLayout.Children.Add(captionLabel);

            // Walks every defined currency in enum declaration order, so the rows appear in that
            // order; a currency with a zero balance gets no row.
            foreach (CurrencyTypes currency in Enum.GetValues(typeof(CurrencyTypes)).Cast<CurrencyTypes>())
            {
                int coinsAmmount = 0;
                switch (currency)
                {
                    case CurrencyTypes.GoldCrowns:
                        coinsAmmount = CurrentCharacter.GoldCrowns;
                        break;
                    case CurrencyTypes.Nobles:
                        coinsAmmount = CurrentCharacter.Nobles;
                        break;
                    case CurrencyTypes.Lunes:
                        coinsAmmount = CurrentCharacter.Lunes;
                        break;
                    case CurrencyTypes.Rens:
                        coinsAmmount = CurrentCharacter.Rens;
                        break;
                    case CurrencyTypes.Ains:
                        coinsAmmount = CurrentCharacter.Ains;
                        break;
                    case CurrencyTypes.Torqs:
                        coinsAmmount = CurrentCharacter.Torqs;
                        break;
                }

                if (coinsAmmount != 0)
                {
                    var sliderValueLabel = new Label()
                    {
                        Text = EnumUtils.StringValueOf(currency) + " - " + coinsAmmount.ToString(),
                        FontSize = 17,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.Center
                    };

                    // Maximum is assigned before Value so the starting Value is not clamped to the
                    // slider's default range.
                    var slider = new CurrencySlider()
                    {
                        Maximum = coinsAmmount,
                        Minimum = 0,
                        Value = coinsAmmount,
                        Currency = currency,
                        AmmountLabel = sliderValueLabel,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    };
                    slider.ValueChanged += CurrencySlider_ValueChanged;

                    contentLayout.Children.Add(sliderValueLabel);
                    contentLayout.Children.Add(slider);
                }
            }

            // When every balance was zero, only the caption has been added, so a child count of 1
            // means no slider was created.
            if (contentLayout.Children.Count == 1)
            {
                contentLayout.Children.Add(new Label()
                {
                    Text = $"You don't have any coins!",
                    FontSize = 17,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center
                });
            }

            var saveButton = new ButtonWithPadding() { Text = "Save changes" };
            saveButton.Clicked += SaveChanges_Clicked;
            contentLayout.Children.Add(saveButton);

            scrollView.Content = contentLayout;
            base.Content = scrollView;
        }

        private async void SaveChanges_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Disabled without being re-enabled, since the page is closed right after.
            button.IsEnabled = false;

            // Nothing is stored here, because the sliders have already changed the character.
            await Navigation.PopModalAsync();
        }

        private void CurrencySlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            var currencySlider = sender as CurrencySlider;
            // Rounds to a whole coin, so dragging to 12.6 stores 13; if assigning Value raises the
            // event again, that call sees a whole number and leaves it as is.
            currencySlider.Value = Math.Round(e.NewValue);

            // A currency matched by no case leaves the character unchanged, but the label below is
            // still updated.
            switch (currencySlider.Currency)
            {
                case CurrencyTypes.GoldCrowns:
                    CurrentCharacter.GoldCrowns = Convert.ToInt32(currencySlider.Value);
                    break;
                case CurrencyTypes.Nobles:
                    CurrentCharacter.Nobles = Convert.ToInt32(currencySlider.Value);
                    break;
                case CurrencyTypes.Lunes:
                    CurrentCharacter.Lunes = Convert.ToInt32(currencySlider.Value);
                    break;
                case CurrencyTypes.Rens:
                    CurrentCharacter.Rens = Convert.ToInt32(currencySlider.Value);
                    break;
                case CurrencyTypes.Ains:
                    CurrentCharacter.Ains = Convert.ToInt32(currencySlider.Value);
                    break;
                case CurrencyTypes.Torqs:
                    CurrentCharacter.Torqs = Convert.ToInt32(currencySlider.Value);
                    break;
            }

            // Here the slider value is itself the new balance, unlike the exchange page, where it
            // is the amount taken away.
            currencySlider.AmmountLabel.Text = EnumUtils.StringValueOf(currencySlider.Currency) + " - " + currencySlider.Value.ToString();
        }

        /// <summary>
        /// Returning true ignores the hardware back button, which leaves Save as the way out.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
