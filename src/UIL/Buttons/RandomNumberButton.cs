using System.Collections.Generic;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    /// <summary>
    /// Disciplines and DisciplineBonuses are parallel lists; bonus i belongs to discipline i.
    /// </summary>
    public class RandomNumberButton : ButtonWithPadding
    {
        public List<Disciplines> Disciplines { get; set; }
        public List<int> DisciplineBonuses { get; set; }
        public Dictionary<string, int> ItemBonuses { get; set; }

        /* Adds to the Endurance points available in the character sheet a number between given lower and upper bound (both checks are optional)
         * EndLowValue: int - the lower bound of the Endurance check
         * EndLowChange: int - the ammount added in case the lower bound is passed (tough character)
         * EndHighValue: int - the upper bound of the Endurance check
         * EndHighChange: int - the ammount substracted in case the higher bound is exceeded (weaker character)
         */
        public bool IsRandomEndurance { get; set; }
        public int EndLowValue { get; set; }
        public int EndLowChange { get; set; }
        public int EndHighValue { get; set; }
        public int EndHighChange { get; set; }

        public int DoubleDisciplineBonusAnd { get; set; }
        public int DoubleDisciplineBonusOr { get; set; }

        public int AdditionalModifiers { get; set; }

        public bool IsZeroTen { get; set; }
        public RandomNumberButton() : base()
        {
            Disciplines = new List<Disciplines>();
            DisciplineBonuses = new List<int>();
            ItemBonuses = new Dictionary<string, int>();
            SetDefaultText();
        }

        /// <summary>
        /// The lists passed in are stored as given, not copied.
        /// </summary>
        public RandomNumberButton(
                List<Disciplines> disciplines, 
                List<int> bonuses) : base()
        {
            Disciplines = disciplines;
            DisciplineBonuses = bonuses;
            ItemBonuses = new Dictionary<string, int>();
            SetDefaultText();
        }

        /* Sets the default state of the button.*/
        private void SetDefaultText()
        {
            this.Text = "PICK A NUMBER";
        }
    }
}
