/*
 * A padded button labelled FIGHT that carries one enemy's stats and the special combat rules for a
 * fight. Each constructor chains to the parameterless one for the label and then fills one set of
 * fields. Any field a constructor does not set keeps its default of zero, false or null, so a
 * handler sees that rule as absent. RoundsForNextSection is not set by any constructor and must be
 * assigned directly.
 */
using LoneWolf.Droid.UIL.Controls;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class FightButton : ButtonWithPadding
    {
        /// <summary>
        /// Enemy name, Combat Skill and Endurance are set by every constructor except the
        /// parameterless one.
        /// </summary>
        public string EnemyName;
        public int EnemyCS;
        public int EnemyEND;
        public bool MindblastImmune;
        public bool KaiSurgeImmune;
        /// <summary>
        /// A Combat Skill change and how long it lasts; only the eight-argument constructor sets
        /// these.
        /// </summary>
        public int ChangeCS;
        public int ChangeLength;
        /// <summary>
        /// Only the constructor that takes immunityLength sets this flag to true, alongside the
        /// length.
        /// </summary>
        public bool Immunity;
        public int ImmunityLength;
        public int SectionNumber;
        public int EvasionLength;

        /// <summary>
        /// A Combat Skill change that starts after DelayedChangeAfter and runs for
        /// DelayedChangeLength; only the ten-argument constructor sets this group.
        /// </summary>
        public int DelayedChangeCS;
        public int DelayedChangeLength;
        public int DelayedChangeAfter;
        public int RoundsForNextSection;
       
        public FightButton() : base()
        {
            Text = "FIGHT";
        }

        /// <summary>
        /// Basic enemy with an optional evasion length; immunities to Mindblast and Kai-surge stay
        /// false.
        /// </summary>
        public FightButton(string enemyName, int enemyCS, int enemyEND, int sectionNumber, int evasionLength = 0) : this()
        {
            EnemyName = enemyName;
            EnemyCS = enemyCS;
            EnemyEND = enemyEND;
            SectionNumber = sectionNumber;
            EvasionLength = evasionLength;
        }

        /// <summary>
        /// Same as the basic form but with the immunity flags, and with sectionNumber as the last
        /// argument; the evasion length stays 0.
        /// </summary>
        public FightButton(string enemyName, int enemyCS, int enemyEND, bool mindblastImmune, bool kaiSurgeImmune, int sectionNumber) : this()
        {
            EnemyName = enemyName;
            EnemyCS = enemyCS;
            EnemyEND = enemyEND;
            MindblastImmune = mindblastImmune;
            KaiSurgeImmune = kaiSurgeImmune;
            SectionNumber = sectionNumber;
        }

        /// <summary>
        /// The fullest form: immunities, a delayed Combat Skill change and an optional evasion
        /// length. Here sectionNumber comes fourth, before the flags.
        /// </summary>
        public FightButton(string enemyName, int enemyCS, int enemyEND, int sectionNumber, bool mindblastImmune, 
            bool kaiSurgeImmune, int delayedChangeCS, int delayedChangeLength, int delayedChangeAfter, int evasionLength = 0) : this()
        {
            EnemyName = enemyName;
            EnemyCS = enemyCS;
            EnemyEND = enemyEND;
            SectionNumber = sectionNumber;
            MindblastImmune = mindblastImmune;
            KaiSurgeImmune = kaiSurgeImmune;
            DelayedChangeCS = delayedChangeCS;
            DelayedChangeLength = delayedChangeLength;
            DelayedChangeAfter = delayedChangeAfter;
            EvasionLength = evasionLength;
        }

        /// <summary>
        /// Immunities plus an immediate Combat Skill change over changeLength. It differs from the
        /// seven-argument form only by the extra int before sectionNumber.
        /// </summary>
        public FightButton(string enemyName, int enemyCS, int enemyEND, bool mindblastImmune, bool kaiSurgeImmune,
                           int changeCS, int changeLength, int sectionNumber) : this()
        {
            EnemyName = enemyName;
            EnemyCS = enemyCS;
            EnemyEND = enemyEND;
            MindblastImmune = mindblastImmune;
            KaiSurgeImmune = kaiSurgeImmune;
            ChangeCS = changeCS;
            ChangeLength = changeLength;
            SectionNumber = sectionNumber;
        }

        /// <summary>
        /// Immunities plus a timed immunity; passing immunityLength also turns Immunity on.
        /// </summary>
        public FightButton(string enemyName, int enemyCS, int enemyEND, bool mindblastImmune, bool kaiSurgeImmune,
                           int immunityLength, int sectionNumber) : this()
        {
            EnemyName = enemyName;
            EnemyCS = enemyCS;
            EnemyEND = enemyEND;
            MindblastImmune = mindblastImmune;
            KaiSurgeImmune = kaiSurgeImmune;
            ImmunityLength = immunityLength;
            Immunity = true;
            SectionNumber = sectionNumber;
        }
    }
}
