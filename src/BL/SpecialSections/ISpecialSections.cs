/*
 * Contract exposing a section page and parser, plus a map from fight type to a set of integers.
 */
using System.Collections.Generic;
using LoneWolf.Droid.UIL.Pages;

namespace LoneWolf.Droid.BL.SpecialSections
{
    public interface ISpecialSections
    {
        SectionPage SectionPage { get; set; }
        SectionParser SectionParser { get; set; }
        Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }
    }
}
