/*
 * Two ten-member word lists, one of name prefixes and one of suffixes, each numbered 0 to 9 in
 * declaration order.
 */
namespace LoneWolf.Droid.Helpers
{
    public enum KaiNamePrefix
    {
        Swift,
        Sun,
        True,
        Bold,
        Moon,
        Sword,
        Wise,
        Storm,
        Rune,
        Brave
    }

    public enum KaiNameSuffix
    {
        Blade,
        Fire,
        Hawk,
        Heart,
        Friend,
        Star,
        Dancer,
        Helm,
        Strider,
        Shield
    }
}
