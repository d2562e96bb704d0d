/*
 * Three item status values, numbered 0 to 2 in declaration order.
 */
namespace LoneWolf.Droid.BL
{
    public enum ItemStatus
    {
        Use,
        Equip,
        Music
    }
}
