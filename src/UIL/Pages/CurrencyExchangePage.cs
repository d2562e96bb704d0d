/*
 * Lets the player convert coins of one currency into another at a given rate. The constructor
 * reads the source currency's balance from App.CurrentCharacter and, when it is non-zero, shows a
 * slider from 0 to that balance. Each slider move writes the unconverted remainder straight back
 * to the character and recomputes ExchangedCoins. Save then passes ExchangedCoins and the target
 * currency to ChangeCoinsAmmount and closes the page with PopModalAsync, so the page has to be
 * shown modally. The hardware back button is swallowed, which leaves Save as the page's exit.
 */
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using System;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class CurrencyExchangePage : ContentPage
    {
        /// <summary>
        /// Slider values are snapped to whole multiples of this step; with 1 they become whole
        /// coins.
        /// </summary>
        private const double StepValue = 1;

        private BL.Character CurrentCharacter { get; }
        private int ExchangedCoins { get; set; }
        private Label ExchangedCoinsLabel { get; }
        /// <summary>
        /// Divisor applied to the number of source coins: exchanged = source / ExchangeRate.
        /// </summary>
        private double ExchangeRate { get; }
        private CurrencyTypes ExchangeCurrency { get; }
        /// <summary>
        /// Computed once in the constructor and only displayed; the slider's range is not limited
        /// by it.
        /// </summary>
        private int MaximumCapacity { get; }
        
        public CurrencyExchangePage(CurrencyTypes currency, CurrencyTypes exchangeCurrency, double exchangeRate, bool showMaximumCapacity = true)
        {
            CurrentCharacter = App.CurrentCharacter;
            ExchangeRate = exchangeRate;
            ExchangeCurrency = exchangeCurrency;
            // Remaining belt pouch space divided by the target currency's rate from
            // CurrencyHelper, rounded by Convert.ToInt32 to the nearest integer, with halves going
            // to the even neighbour.
            MaximumCapacity = Convert.ToInt32(CurrentCharacter.BeltPouchSpaceRemaining / CurrencyHelper.GetCurrencyExchangeRate(exchangeCurrency));
            Title = " Currency exchange";
            Padding = new Thickness(20, 20, 20, 20);

            var captionLabel = new Label()
            {
                Text = $"Exchange {EnumUtils.StringValueOf(currency)} for {EnumUtils.StringValueOf(exchangeCurrency)}",
                FontSize = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var scrollView = new ScrollView { BackgroundColor = Color.Transparent };
            var contentLayout = new StackLayout() { Spacing = 15 };
            contentLayout.Children.Add(captionLabel);

            // Picks the character's balance for the source currency; a value matched by no case
            // leaves 0 and takes the "don't have any" branch.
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

                // The slider starts at 0, meaning nothing exchanged yet; its Maximum is the full
                // balance, so Maximum minus Value is what stays in the source currency.
                var slider = new CurrencySlider()
                {
                    Maximum = coinsAmmount,
                    Minimum = 0,
                    Value = 0,
                    Currency = currency,
                    AmmountLabel = sliderValueLabel,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                slider.ValueChanged += CurrencySlider_ValueChanged;

                contentLayout.Children.Add(sliderValueLabel);
                contentLayout.Children.Add(slider);

                // ExchangedCoinsLabel is only created in this branch; SetExchangedCoins is only
                // reached from here and from slider events, and the slider also exists only in
                // this branch.
                ExchangedCoinsLabel = new Label()
                {
                    FontSize = 17,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center
                };

                contentLayout.Children.Add(ExchangedCoinsLabel);
                // Sets ExchangedCoins and the label text to their zero state.
                SetExchangedCoins(0);

                if (showMaximumCapacity)
                {
                    contentLayout.Children.Add(new Label()
                    {
                        Text = $"Maximum capacity: {MaximumCapacity.ToString()}",
                        FontSize = 17,
                        FontAttributes = FontAttributes.Bold
                    });
                }
            }
            else
            {
                contentLayout.Children.Add(new Label()
                {
                    Text = $"You don't have any {EnumUtils.StringValueOf(currency)}!",
                    FontSize = 17,
                    FontAttributes = FontAttributes.Bold
                });
            }

            var saveButton = new ButtonWithPadding() { Text = "Save changes" };
            saveButton.Clicked += SaveChanges_Clicked;
            contentLayout.Children.Add(saveButton);

            scrollView.Content = contentLayout;
            base.Content = scrollView;
        }

        private void SetExchangedCoins(int amount)
        {
            // The integer amount is divided by the double rate and then rounded half to even by
            // Convert.ToInt32: 7 coins at rate 2 gives 3.5 and becomes 4, while 5 coins gives 2.5
            // and becomes 2.
            ExchangedCoins = Convert.ToInt32(amount / ExchangeRate);
            ExchangedCoinsLabel.Text = $"Exchanged {EnumUtils.StringValueOf(ExchangeCurrency)}: {ExchangedCoins}";
        }

        private async void SaveChanges_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Disabled and never re-enabled, since the page is closed right after.
            button.IsEnabled = false;

            // The source currency was already reduced by the slider handler, so this call only
            // needs the converted amount; if no slider was shown, ExchangedCoins is still 0.
            CurrentCharacter.ChangeCoinsAmmount(ExchangedCoins, ExchangeCurrency);
            await Navigation.PopModalAsync();
        }

        private void CurrencySlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            var currencySlider = sender as CurrencySlider;
            // Snaps the raw slider value to the nearest step; if assigning Value raises the event
            // again, that call sees an already rounded value and leaves it unchanged.
            var updatedValue = Math.Round(e.NewValue / StepValue);
            currencySlider.Value = updatedValue * StepValue;

            // The balance left in the source currency is written to the character on every move,
            // before Save: with Maximum 10, a raw value of 3.6 becomes 4 and leaves 6.
            switch (currencySlider.Currency)
            {
                case CurrencyTypes.GoldCrowns:
                    CurrentCharacter.GoldCrowns = Convert.ToInt32(currencySlider.Maximum - currencySlider.Value);
                    break;
                case CurrencyTypes.Nobles:
                    CurrentCharacter.Nobles = Convert.ToInt32(currencySlider.Maximum - currencySlider.Value);
                    break;
                case CurrencyTypes.Lunes:
                    CurrentCharacter.Lunes = Convert.ToInt32(currencySlider.Maximum - currencySlider.Value);
                    break;
                case CurrencyTypes.Rens:
                    CurrentCharacter.Rens = Convert.ToInt32(currencySlider.Maximum - currencySlider.Value);
                    break;
                case CurrencyTypes.Ains:
                    CurrentCharacter.Ains = Convert.ToInt32(currencySlider.Maximum - currencySlider.Value);
                    break;
                case CurrencyTypes.Torqs:
                    CurrentCharacter.Torqs = Convert.ToInt32(currencySlider.Maximum - currencySlider.Value);
                    break;
            }

            currencySlider.AmmountLabel.Text = EnumUtils.StringValueOf(currencySlider.Currency) + " - " + (currencySlider.Maximum - currencySlider.Value).ToString();
            SetExchangedCoins(Convert.ToInt32(currencySlider.Value));
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page cannot be left without
        /// going through Save.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
