/*
 * Six kinds of entry layout, numbered 0 to 5 in declaration order.
 */
namespace LoneWolf.Droid.UIL.Pages
{
    public enum EntryLayoutType
    {
        Offering,
        Donation,
        Endurance,
        RandomNumberEnhance,
        Wager,
        Coins
    }
}
