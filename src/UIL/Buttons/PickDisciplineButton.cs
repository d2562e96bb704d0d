/*
 * A padded button for one discipline, with a flag that the caller sets when that discipline has
 * been picked.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class PickDisciplineButton : ButtonWithPadding
    {
        public Disciplines Discipline { get; set; }
        public bool IsChosen { get; set; }

        public PickDisciplineButton(Disciplines discipline) : base()
        {
            Discipline = discipline;
        }
    }
}
