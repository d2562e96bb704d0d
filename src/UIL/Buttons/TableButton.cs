/*
 * A padded button that carries one integer value for its click handler.
 */
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class TableButton : ButtonWithPadding
    {
        public int Value { get; set; }
        public TableButton() : base() { }
    }
}
