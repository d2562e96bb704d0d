/*
 * A padded button labelled PICK A NUMBER that holds two Endurance losses, one for an odd result
 * and one for an even result.
 */
using LoneWolf.Droid.UIL.Controls;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class OddEvenEnduranceLossButton : ButtonWithPadding
    {
        public int OddEnduranceLoss { get; set; }
        public int EvenEnduranceLoss { get; set; }

        public OddEvenEnduranceLossButton() : base()
        {
            Text = "PICK A NUMBER";
        }

        /// <summary>
        /// Chains to the parameterless constructor so the label is set before the two losses are
        /// stored.
        /// </summary>
        public OddEvenEnduranceLossButton(int oddEnduranceLoss, int evenEnduranceLoss) : this()
        {
            OddEnduranceLoss = oddEnduranceLoss;
            EvenEnduranceLoss = evenEnduranceLoss;
        }
    }
}
