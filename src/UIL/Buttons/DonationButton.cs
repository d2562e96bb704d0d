/*
 * A padded button that carries only a product id for its click handler.
 */
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class DonationButton : ButtonWithPadding
    {
        public string ProductId { get; set; }
    }
}
