/*
 * A padded button that leads to another section, with optional conditions attached: gold to pay,
 * accepted currencies, using an arrow, or using an item.
 */
using System.Collections.Generic;

using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class NextSectionButton : ButtonWithPadding
    {
        public string NextSection { get; set; }
        public bool SecondEnabledState { get; set; }
        public int GoldToPay { get; set; }
        public List<string> CanPayInCurrencies { get; set; }
        public bool UseArrow { get; set; }
        public BL.Item ItemToUse { get; set; }

        public NextSectionButton(string nextSection) : base()
        {
            // Starts with an empty currency list, so callers can add to it without a null check.
            CanPayInCurrencies = new List<string>();
            NextSection = nextSection;
            // Starts true; the caller decides when to turn it off.
            SecondEnabledState = true;
        }
    }
}
