/*
 * Enumerates fight conditions, numbered from zero in declaration order. They cover creature and
 * setting kinds, weapon kinds and several named cases.
 */
namespace LoneWolf.Droid.BL
{

    public enum FightType
    {
        Reptilian = 0,
        Undead,
        Rock,
        Daylight,
        Night,
        Magician,
        Underwater,
        Winged,
        Underground,
        Fire,
        AllWeapons,
        Assimilance,
        Axe,
        Bow,
        Broadsword,
        ClaimturfPandemonium,
        /// <summary>
        /// These weapon members are separate values from WeaponType's and have different numbers.
        /// For example, Dagger is 16 here but 0 in WeaponType.
        /// </summary>
        Dagger,
        DarkPoolDisaster,
        Default,
        Deliverance,
        Fist,
        GrandHunt,
        Hammer,
        Mace,
        Mindblast,
        NightOfTheTrapdoor,
        Orcs,
        OtherRealities,
        Quarterstaff,
        ServantsOfHelgedad,
        Spear,
        Sword,
        Telegnosis,
        Warhammer,
        Wood,
    }
}
