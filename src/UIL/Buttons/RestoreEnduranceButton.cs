/*
 * A padded button that carries an Endurance gain and labels itself with it, for example "RESTORE 2
 * ENDURANCE".
 */
using LoneWolf.Droid.UIL.Controls;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class RestoreEnduranceButton : ButtonWithPadding
    {
        public int EnduranceGain { get; set; }

        public RestoreEnduranceButton(int enduranceGain) : base()
        {
            EnduranceGain = enduranceGain;
            Text = string.Format("RESTORE {0} ENDURANCE", enduranceGain);
        }
    }
}
