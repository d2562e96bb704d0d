/*
 * Currency kinds; only GoldCrowns carries a Description, giving it display text.
 */
using System.ComponentModel;

namespace LoneWolf.Droid.Helpers
{
    public enum CurrencyTypes
    {
        [Description("Gold")]
        GoldCrowns,
        Nobles,
        Lunes,
        Rens,
        Ains,
        Torqs
    }
}
