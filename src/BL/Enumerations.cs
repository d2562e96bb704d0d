/*
 * Holds three enumerations: mastery ranks, storage categories and weapon kinds. Description
 * attributes give display text where it differs from the identifier. For storage, that text is a
 * plural label such as "Special Items".
 */
using System.ComponentModel;

namespace LoneWolf.Droid.BL
{
    public enum KaiMasteryLevels
    {
        /// <summary>
        /// Ranks are numbered in declaration order, from KaiGrandMasterSenior at 0 to
        /// KaiSupremeMaster at 11, so adding a rank in the middle shifts all the later values.
        /// </summary>
        [Description("Kai Grand Master Senior")]
        KaiGrandMasterSenior = 0,
        [Description("Kai Grand Master Superior")]
        KaiGrandMasterSuperior,
        [Description("Kai Grand Sentinel")]
        KaiGrandSentinel,
        [Description("Kai Grand Defender")]
        KaiGrandDefender,
        [Description("Kai Grand Guardian")]
        KaiGrandGuardian,
        [Description("Sun Knight")]
        SunKnight,
        [Description("Sun Lord")]
        SunLord,
        [Description("Sun Thane")]
        SunThane,
        [Description("Grand Thane")]
        GrandThane,
        [Description("Grand Crown")]
        GrandCrown,
        [Description("Sun Prince")]
        SunPrince,
        [Description("Kai Supreme Master")]
        KaiSupremeMaster
    }

    public enum StorageType
    {
        [Description("Weapons")]
        Weapon = 0,
        [Description("Special Items")]
        Special,
        [Description("Backpack Items")]
        Backpack
    }

    public enum WeaponType
    {
        /// <summary>
        /// Only ShortSword carries a Description attribute; the other nine weapon members have
        /// none.
        /// </summary>
        Dagger = 0,
        Mace,
        Warhammer,
        Axe,
        Quarterstaff,
        Spear,
        [Description("Short Sword")]
        ShortSword,
        Bow,
        Sword,
        Broadsword
    }
}
