/*
 * Converts a payment in the bank currency into an amount of each currency through fixed
 * per-currency rates. It keeps the currencies a character holds enough of and lets the player pick
 * one. CanPayInCurrenciesString produces the description strings that ChooseCurrencyAlert offers
 * and returns. A currency with no rate of its own is treated like Gold Crowns.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Helpers.Alerts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoneWolf.Droid.Helpers
{
    public static class CurrencyHelper
    {
        /// <summary>
        /// Constant for minting 1 Gold Crown.
        /// </summary>
        public const double GoldCrownsRate = 1;
        /// <summary>
        /// Constant for minting 1 noble.
        /// </summary>
        public const double NoblesRate = 1;
        /// <summary>
        /// Constant for minting 1 Lune.
        /// </summary>
        public const double LunesRate = 0.25;
        /// <summary>
        /// Constant for minting 1 Ren.
        /// </summary>
        public const double RensRate = 0.1;
        /// <summary>
        /// Constant for 1 Ain.
        /// </summary>
        public const double AinsRate = 1;
        /// <summary>
        /// Constant for minting 1 Torq.
        /// </summary>
        public const double TorqsRate = 0.25;

        /// <summary>
        /// Method for getting exchange rate for currency to convert it to bank currency (GC or nobles).
        /// </summary>
        public static double GetCurrencyExchangeRate(CurrencyTypes currency)
        {
            // Any currency not listed falls back to the Gold Crowns rate of 1.
            switch (currency)
            {
                case CurrencyTypes.GoldCrowns:
                    return GoldCrownsRate;
                case CurrencyTypes.Nobles:
                    return NoblesRate;
                case CurrencyTypes.Lunes:
                    return LunesRate;
                case CurrencyTypes.Rens:
                    return RensRate;
                case CurrencyTypes.Ains:
                    return AinsRate;
                case CurrencyTypes.Torqs:
                    return TorqsRate;
                default:
                    return GoldCrownsRate;
            }
        }

        public static List<string> CanPayInCurrenciesString(Character cha, int payment, List<CurrencyTypes> currencies)
        {
            List<string> canPayInCurrencies = new List<string>();
            foreach (CurrencyTypes currency in currencies)
            {
                // The amount needed is the payment divided by the rate, using double division. For
                // example, a payment of 5 needs 20 Lunes (rate 0.25) or 50 Rens (rate 0.1).
                if (cha.GetCurrencyAmmount(currency) >= payment / GetCurrencyExchangeRate(currency))
                {
                    // Adds the DescriptionAttribute text, so the list holds display strings rather
                    // than enum values.
                    canPayInCurrencies.Add(EnumUtils.StringValueOf(currency));
                }
            }
            return canPayInCurrencies;
        }

        /// <summary>
        /// Uses the same affordability test as CanPayInCurrenciesString but returns the enum values
        /// themselves.
        /// </summary>
        public static List<CurrencyTypes> CanPayInCurrencies(Character cha, int payment, List<CurrencyTypes> currencies)
        {
            List<CurrencyTypes> canPayInCurrencies = new List<CurrencyTypes>();
            foreach (CurrencyTypes currency in currencies)
            {
                if (cha.GetCurrencyAmmount(currency) >= payment / GetCurrencyExchangeRate(currency))
                {
                    canPayInCurrencies.Add(currency);
                }
            }
            return canPayInCurrencies;
        }

        public static async Task<string> ChooseCurrencyAlert(List<string> canPayInCurrencies)
        {
            string chosenCurrency = "";
            // A single affordable currency is chosen without prompting. An empty list goes to the
            // prompt with no options.
            if (canPayInCurrencies.Count == 1)
            {
                chosenCurrency = canPayInCurrencies[0];
            }
            else
            {
                var action = await UserInterfaceHelper.DisplayActionSheet("Choose currency", "Cancel", null, canPayInCurrencies.ToArray());
                // The empty default stays when the sheet returns null or "Cancel", so callers get
                // "" when nothing was chosen.
                if (action != null)
                {
                    if (action != "Cancel")
                    {
                        chosenCurrency = action;
                    }
                }
            }
            return chosenCurrency;
        }
    }
}
