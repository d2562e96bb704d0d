/*
 * Lists the sixteen disciplines. Each one carries a Description attribute with its display text,
 * which can differ from the identifier by a space or a hyphen. The enum is numbered from zero in
 * declaration order.
 */
using System.ComponentModel;

namespace LoneWolf.Droid.BL
{
    public enum Disciplines
    {
        /// <summary>
        /// Each member after this one takes the next integer, so Bardsmanship is 15. Inserting or
        /// reordering a member changes the numeric value of every member after it.
        /// </summary>
        [Description("Grand Weaponmastery")]
        GrandWeaponmastery = 0,
        [Description("Animal Mastery")]
        AnimalMastery,
        [Description("Deliverance")]
        Deliverance,
        [Description("Assimilance")]
        Assimilance,
        [Description("Grand Huntmastery")]
        GrandHuntmastery,
        [Description("Grand Pathsmanship")]
        GrandPathsmanship,
        [Description("Kai-surge")]
        KaiSurge,
        [Description("Kai-screen")]
        KaiScreen,
        [Description("Grand Nexus")]
        GrandNexus,
        [Description("Telegnosis")]
        Telegnosis,
        [Description("Magi-magic")]
        MagiMagic,
        [Description("Kai-alchemy")]
        KaiAlchemy,
        [Description("Astrology")]
        Astrology,
        [Description("Herbmastery")]
        Herbmastery,
        [Description("Elementalism")]
        Elementalism,
        [Description("Bardsmanship")]
        Bardsmanship
    }
}
