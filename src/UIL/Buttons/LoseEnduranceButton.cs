/*
 * A padded button that carries an Endurance loss and labels itself with that amount.
 */
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class LoseEnduranceButton : ButtonWithPadding
    {
        public int EnduranceLoss { get; set; }
        public bool IsEyeOfAgarashDrain { get; set; }

        public LoseEnduranceButton(int enduranceLoss) : base()
        {
            EnduranceLoss = enduranceLoss;
            // For example, 3 gives "LOSE 3 ENDURANCE"; changing EnduranceLoss later does not
            // update the label.
            Text = string.Format("LOSE {0} ENDURANCE", enduranceLoss);
        }
    }
}
