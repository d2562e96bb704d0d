/*
 * A padded button that holds the backpack indexes to remove when it is clicked.
 */
using System.Collections.Generic;

using LoneWolf.Droid.UIL.Controls;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class BackpackRemoveButton : ButtonWithPadding
    {
        public List<int> RemoveAtIndexes { get; }

        public BackpackRemoveButton(List<int> indexes) : base()
        {
            // The list is copied, so later edits to the caller's list do not change these indexes.
            RemoveAtIndexes = new List<int>(indexes);
        }
    }
}
