/*
 * A padded button that carries an arrow count and a price per arrow for its click handler; the
 * list of accepted currencies is not set here and is left for the caller to assign.
 */
using System.Collections.Generic;

using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class ArrowsButton : ButtonWithPadding
    {
        public int ArrowsRemaining { get; set; }
        public int ArrowPrice { get; set; }
        public List<string> CanPayInCurrencies { get; set; }

        public ArrowsButton(int arrowsRemaining, int arrowPrice) : base()
        {
            ArrowsRemaining = arrowsRemaining;
            ArrowPrice = arrowPrice;
        }
    }
}
