/*
 * A padded button that carries a source currency, a target currency and the rate between them, and
 * labels itself from the two currencies.
 */
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.Helpers;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class CurrencyExchangeButton : ButtonWithPadding
    {
        public CurrencyTypes Currency { get; set; }
        public CurrencyTypes ExchangeCurrency { get; set; }
        public double ExchangeRate { get; set; }

        public CurrencyExchangeButton(CurrencyTypes currency, CurrencyTypes exchangeCurrency, double exchangeRate) : base()
        {
            Currency = currency;
            ExchangeCurrency = exchangeCurrency;
            ExchangeRate = exchangeRate;
            // The label shows only the display names of the two currencies, not the rate, so
            // changing ExchangeRate later leaves the text as it is.
            Text = "EXCHANGE " + EnumUtils.StringValueOf(currency) + " FOR " + EnumUtils.StringValueOf(exchangeCurrency);
        }
    }
}
