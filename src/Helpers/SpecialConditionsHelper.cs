/*
 * Decides, from the book and section number, whether the Huntmastery and weapon-mastery bonuses
 * apply during play, using per-book section lists and a few fixed section numbers.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Droid.BL.SpecialSections;


namespace LoneWolf.Droid.Helpers
{
    public static class SpecialConditionsHelper
    {
        /// <summary>
        /// Huntmastery is blocked only for sections listed in the HuntmasteryUnusable set of books
        /// 4, 5 and 9. Any other book always allows it.
        /// </summary>
        public static bool CanUseHuntmastery(int bookNumber, int sectionNumber)
        {
            switch (bookNumber)
            {
                case 4:
                    return !SpecialSectionsBook4.HuntmasteryUnusable.Contains(sectionNumber);
                case 5:
                    return !SpecialSectionsBook5.HuntmasteryUnusable.Contains(sectionNumber);
                case 9:
                    return !SpecialSectionsBook9.HuntmasteryUnusable.Contains(sectionNumber);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Checks whether one should or can use weapon mastery for a random bonus during a fight.
        /// </summary>
        public static bool UseWeaponMasteryRandomBonus(
            int bookNumber,
            int sectionNumber,
            Character character, out bool isBow)
        {
            // isBow becomes true only in the final branch, where bow mastery decides the result.
            isBow = false;

            // Kai weapon sections
            if ((bookNumber == 4 && sectionNumber == 178) ||
                (bookNumber == 5 && sectionNumber == 346) ||
                (bookNumber == 6 && sectionNumber == 192))
            {
                // In these Kai weapon sections, the bonus needs a Kai weapon whose type appears
                // among the character's mastered weapons. A missing Kai weapon gives false.
                var weapon = character.KaiWeapon;
                if (weapon != null)
                {
                    return character.MasteredWeapons.Contains(weapon.WeaponType.Value);
                }
                return false;
            }
            else if ((bookNumber == 3 && sectionNumber == 40) ||
                     (bookNumber == 5 && (sectionNumber == 92 || sectionNumber == 148)))
            {
                // These sections grant the bonus regardless of what the character has mastered.
                return true;
            }
            else
            {
                // Every other section is treated as a bow case.
                isBow = true;
                return character.MasteredWeapons.Contains(WeaponType.Bow);
            }
        }
    }
}
