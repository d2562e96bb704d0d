/*
 * Supplies the fixed item data for starting a game: per-book lists of starting equipment choices,
 * the ten Kai weapons, and the combat skill bonus tied to each Kai weapon's fight type.
 * GetStartingEquipment maps a book number onto one of four private property getters. Every getter,
 * like GetKaiWeapons and KaiWeaponBonuses, builds a new collection on each access. Callers can
 * therefore change or remove items without affecting later calls, and no state is shared between
 * calls. ContainsKaiWeaponBonus is independent of the lists and only checks text against the names
 * of the FightType values.
 */
using LoneWolf.Droid.BL;
using System;
using System.Collections.Generic;

namespace LoneWolf.Droid.Helpers
{
    public class EquipmentHelper
    {
        /// <summary>
        /// Choices for books 1 to 3, and the only set that includes a Quarterstaff. Meal is listed
        /// twice as two separate Item instances, so it counts as two choices. The Bow is built
        /// without the ItemStatus.Equip argument that the other weapons pass, so it gets whatever
        /// status the Item constructor defaults to.
        /// </summary>
        static List<Item> EquipmentChoicesBooks1To3
        {
            get
            {
                return new List<Item>()
                {
                    new Item("Quarterstaff", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Quarterstaff
                    },
                    new Item("Bow", StorageType.Weapon)
                    {
                        WeaponType = WeaponType.Bow
                    },
                    Item.CreateQuiver(0),                   
                    new Item("Flute",  StorageType.Backpack, ItemStatus.Music),                   
                    new Item("Dagger", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Dagger
                    },
                    new Item("Sword", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Sword
                    },
                    new Item("Meal", StorageType.Backpack),
                    new Item("Meal", StorageType.Backpack),
                    new Item("Rope", StorageType.Backpack),
                    Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                    new Item("Axe", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Axe
                    }
                };
            }
        }

        /// <summary>
        /// Book 4 has the same kinds of items as books 1 to 3, except that a Broadsword replaces
        /// the Quarterstaff and a Lute replaces the Flute. The order is also different, with Axe
        /// first and Broadsword last.
        /// </summary>
        static List<Item> EquipmentChoicesBook4
        {
            get
            {
                return new List<Item>
                {
                    new Item("Axe", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Axe
                    },
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Sword
                    },
                    Item.CreateQuiver(0),
                    new Item("Lute", StorageType.Backpack, ItemStatus.Music),
                    new Item("Dagger", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Dagger
                    },
                    new Item("Bow", StorageType.Weapon)
                    {
                        WeaponType = WeaponType.Bow
                    },
                    new Item("Meal", StorageType.Backpack),
                    new Item("Meal", StorageType.Backpack),
                    new Item("Rope", StorageType.Backpack),
                    Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                    new Item("Broadsword", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Broadsword
                    }
                };
            }
        }

        /// <summary>
        /// This list matches book 4 item for item, in the same order, except that it has a Flute
        /// where book 4 has a Lute.
        /// </summary>
        static List<Item> EquipmentChoicesBook5
        {
            get
            {
                return new List<Item>()
                {
                    new Item("Axe", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Axe
                    },
                    new Item("Sword", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Sword
                    },
                    Item.CreateQuiver(0),
                    new Item("Flute", StorageType.Backpack, ItemStatus.Music),
                    new Item("Dagger", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Dagger
                    },
                    new Item("Bow", StorageType.Weapon)
                    {
                        WeaponType = WeaponType.Bow
                    },
                    new Item("Meal", StorageType.Backpack),
                    new Item("Meal", StorageType.Backpack),
                    new Item("Rope", StorageType.Backpack),
                    Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                    new Item("Broadsword", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Broadsword
                    }
                };
            }
        }

        /// <summary>
        /// Books 6 to 9 offer the same eleven items as book 5 but in a different order: Broadsword
        /// comes first and the list ends with the potion.
        /// </summary>
        static List<Item> EquipmentChoicesBooks6To9
        {
            get
            {
                return new List<Item>
                {
                    new Item("Broadsword", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Broadsword
                    },
                    new Item("Sword", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Sword
                    },
                    Item.CreateQuiver(0),
                    new Item("Flute", StorageType.Backpack, ItemStatus.Music),
                    new Item("Dagger", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Dagger
                    },
                    new Item("Axe", StorageType.Weapon,  ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Axe
                    },
                    new Item("Bow", StorageType.Weapon)
                    {
                        WeaponType = WeaponType.Bow
                    },
                    new Item("Meal", StorageType.Backpack),
                    new Item("Meal", StorageType.Backpack),
                    new Item("Rope", StorageType.Backpack),
                    Item.CreateHealingPotion(0, "Potion of Laumspur", 4)
                };
            }
        }

        public static List<Item> GetStartingEquipment(int bookNumber)
        {
            // Each case reads a getter, so the caller always receives a freshly built list that it
            // can modify.
            switch (bookNumber)
            {
                case 1:
                case 2:
                case 3:
                    return EquipmentChoicesBooks1To3;
                case 4:
                    return EquipmentChoicesBook4;
                case 5:
                    return EquipmentChoicesBook5;
                case 6:
                case 7:
                case 8:
                case 9:
                    return EquipmentChoicesBooks6To9;
                // Any book number outside 1 to 9, including zero and negative values, yields an
                // empty list rather than null, so callers can still iterate the result.
                default:
                    return new List<Item>();
            }
        }

        /// <summary>
        /// Builds ten Special-storage items marked Equip, all passing 5 as the fourth constructor
        /// argument: three axes, four swords and three broadswords. Each weapon has a different
        /// KaiWeaponType. The bonus written in each Description matches the value for that
        /// FightType in KaiWeaponBonuses; for example, Ulnarias says +4 and Underwater maps to 4.
        /// The text and the dictionary are separate data, so a bonus change must be made in both.
        /// </summary>
        public static List<Item> GetKaiWeapons()
        {
            return new List<Item>()
            {
                new Item("Spawnsmite", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Axe,
                    KaiWeaponType = FightType.Reptilian,
                    Description = "Your Kai Weapon (Axe). Additional +1 CS versus reptilian enemies."
                },
                new Item("Alema", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Axe,
                    KaiWeaponType =  FightType.Undead,
                    Description = "Your Kai Weapon (Axe). Additional +2 CS versus undead enemies."
                },
                new Item("Magnara", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Axe,
                    KaiWeaponType =  FightType.Rock,
                    Description = "Your Kai Weapon (Axe). Additional +3 CS versus rock or stone."
                },
                 new Item("Sunstrike", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Sword,
                    KaiWeaponType =  FightType.Daylight,
                    Description = "Your Kai Weapon (Sword). Additional +1 CS when used in daylight."
                },
                 new Item("Kaistar", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Sword,
                    KaiWeaponType =  FightType.Night,
                    Description = "Your Kai Weapon (Sword). Additional +2 CS when used at night."
                },
                  new Item("Valiance", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Sword,
                    KaiWeaponType =  FightType.Magician,
                    Description = "Your Kai Weapon (Sword). Additional +3 CS when used versus magicians."
                },
                   new Item("Ulnarias", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Sword,
                    KaiWeaponType =  FightType.Underwater,
                    Description = "Your Kai Weapon (Sword). Additional +4 CS when used underwater."
                },
                    new Item("Raumas", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Broadsword,
                    KaiWeaponType =  FightType.Winged,
                    Description = "Your Kai Weapon (Broadsword). Additional +1 CS versus winged enemies."
                },
                    new Item("Illuminatus", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Broadsword,
                    KaiWeaponType =  FightType.Underground,
                    Description = "Your Kai Weapon (Broadsword). Additional +2 CS when used underground."
                },
                     new Item("Firefall", StorageType.Special, ItemStatus.Equip, 5)
                {
                    WeaponType = WeaponType.Broadsword,
                    KaiWeaponType =  FightType.Fire,
                    Description = "Your Kai Weapon (Broadsword). Additional +3 CS versus fire-emitting enemies."
                }
            };
        }

        /// <summary>
        /// A new dictionary is built on every access, so repeated lookups inside a loop rebuild it
        /// each time. Add throws if a key is added twice, so listing a FightType twice would make
        /// every read of this property fail. Looking up a FightType that has no entry with the
        /// indexer throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<FightType,int> KaiWeaponBonuses
        {
            get
            {
                var result = new Dictionary<FightType, int>();
                // The values fall in runs of 1, 2, 3 for each weapon group, with Underwater at 4
                // as the sword group's fourth value, matching the order of the weapons in
                // GetKaiWeapons.
                result.Add(FightType.Reptilian, 1);
                result.Add(FightType.Undead, 2);
                result.Add(FightType.Rock, 3);
                result.Add(FightType.Daylight, 1);
                result.Add(FightType.Night, 2);
                result.Add(FightType.Magician, 3);
                result.Add(FightType.Underwater, 4);
                result.Add(FightType.Winged, 1);
                result.Add(FightType.Underground, 2);
                result.Add(FightType.Fire, 3);
                return result;
            }
        }

        /// <summary>
        /// Returns true as soon as any FightType name appears in the text, checking every enum
        /// value whether or not it has an entry in KaiWeaponBonuses. A null textToCheck throws
        /// NullReferenceException, and an empty string returns false.
        /// </summary>
        public static bool ContainsKaiWeaponBonus(string textToCheck)
        {
            foreach (FightType value in Enum.GetValues(typeof(FightType)))
            {
                // string.Contains uses ordinal, case-sensitive comparison and matches substrings.
                // For example, "versus Undead" matches Undead, but "versus undead" matches
                // nothing. A longer word that contains a FightType name, such as "Rocky", also
                // matches Rock.
                if (textToCheck.Contains(value.ToString()))
                    return true;
            }                
            return false;
        }
    }
}
