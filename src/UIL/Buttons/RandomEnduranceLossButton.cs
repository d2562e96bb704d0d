/*
 * A padded button labelled PICK A NUMBER that carries the settings for a random Endurance loss: a
 * zero-to-ten flag, a malus, per-discipline modifiers and extra loss.
 */
using System.Collections.Generic;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class RandomEnduranceLossButton : ButtonWithPadding
    {
        public bool IsZeroTen { get; set; }
        public int NoDeliveranceMalus { get; set; }
        public Dictionary<Disciplines, int> DisciplineModifiers { get; set; }
        public int AdditionalPointsLoss { get; set; }

        public RandomEnduranceLossButton() : base()
        {
            Text = "PICK A NUMBER";
        }
    }
}
