/*
 * The base for every button in this program: a standard Xamarin.Forms button with 10 units of
 * padding on each side.
 */
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Controls
{
    public class ButtonWithPadding : Button
    {
        public ButtonWithPadding() : base()
        {
            Padding = new Thickness(10);
        }
    }
}
