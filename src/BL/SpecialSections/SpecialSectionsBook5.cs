/*
 * Adds the interactive parts of book 5 sections on top of the generic section layout. Each
 * ParseSection method first calls SectionParser.CreateSpecialSection with the section's HTML
 * nodes, the target StackLayout and one flag per next-section choice, then inserts its own buttons
 * right after the index that call returns. The buttons cover items, markets, fights, riddles,
 * random numbers, endurance loss and item removal, and each is wired to a handler on SectionPage;
 * many methods also raise a matching Is...Section flag on the page before inserting. Which choices
 * open is read from SectionPage.Character when the section is parsed, and some methods instead
 * create the choices closed and store a per-choice value in SecondEnabledState. Many sections
 * delegate to another section's method, and the constructor builds KaiWeaponBonuses once from
 * fixed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using HtmlAgilityPack;
using Xamarin.Forms;
using LoneWolf.Droid.UIL.Pages;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;


namespace LoneWolf.Droid.BL.SpecialSections
{
    /// <summary>
    /// Every ParseSection method writes into the StackLayout it is given and into the SectionPage
    /// held here, so one instance serves whichever page is currently assigned.
    /// </summary>
    public class SpecialSectionsBook5 : ISpecialSections
    {
        /// <summary>
        /// Supplies the Character whose disciplines, items, arrows and completed books decide the
        /// choice flags, the NextSectionButtons adjusted after layout, and every Clicked handler
        /// wired below.
        /// </summary>
        public SectionPage SectionPage { get; set; }
        /// <summary>
        /// Its CreateSpecialSection is called first in each method that does its own layout; the
        /// int it returns is the base index that each extra button is inserted after.
        /// </summary>
        public SectionParser SectionParser { get; set; }
        /// <summary>
        /// Filled by the constructor from GetKaiWeaponBonuses; the setter lets it be replaced
        /// afterwards, and nothing in this class changes it again.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// Lists all the sections where the Huntmastery weapon bonus is unusable
        /// </summary>
        public static HashSet<int> HuntmasteryUnusable => new HashSet<int>
        {
            129,
            251,
            340
        };

        /// <summary>
        /// Expression-bodied, so every read builds a new 10 by 10 array and writes to a returned
        /// array never reach later reads; HuntmasteryUnusable above works the same way with a new
        /// set per read. Each entry is a single digit from 0 to 9, indexed as [row, column] with
        /// both in 0 to 9.
        /// </summary>
        public static int[,] RandomNumberTable => new int[10, 10]
        {
            { 1, 9, 0, 1, 6, 2, 5, 7, 8, 1 },
            { 8, 3, 0, 1, 7, 4, 8, 1, 6, 5 },
            { 7, 5, 2, 0, 6, 9, 4, 6, 1, 4 },
            { 6, 1, 7, 6, 4, 9, 8, 0, 5, 3 },
            { 7, 7, 9, 4, 2, 6, 0, 3, 8, 5 },
            { 2, 4, 4, 6, 8, 0, 7, 5, 0, 2 },
            { 9, 3, 6, 0, 5, 8, 7, 4, 1, 2 },
            { 2, 0, 2, 7, 8, 5, 9, 1, 6, 5 },
            { 5, 2, 4, 8, 2, 5, 7, 6, 1, 6 },
            { 8, 7, 2, 6, 4, 2, 1, 3, 5, 0 }
        };

        /// <summary>
        /// Both dependencies must be assigned before any ParseSection method runs, because every
        /// method uses SectionPage and reaches SectionParser directly or through the method it
        /// delegates to.
        /// </summary>
        public SpecialSectionsBook5(SectionPage sectionPage, SectionParser sectionParser)
        {
            SectionPage = sectionPage;
            SectionParser = sectionParser;
            // Runs after the two assignments but reads neither; the table comes only from the
            // literal lists in GetKaiWeaponBonuses.
            KaiWeaponBonuses = GetKaiWeaponBonuses();
        }

        /// <summary>
        /// Get the standard weapon bonuses of the Kai weapons of book 5.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            // Each set holds section numbers, and one section may appear under several weapon
            // types: 70 is under Spear, Axe and Dagger, and 140 under Spear, Quarterstaff and
            // Dagger. Lookups are therefore per type, e.g. result[FightType.Mace].Contains(90) is
            // true while Contains(140) is false. Sizes range from 1 entry for Mace to 28 for
            // Spear, and a FightType that is not a key here throws KeyNotFoundException through
            // the indexer.
            Dictionary<FightType, HashSet<int>> result = new Dictionary<FightType, HashSet<int>>
            {
                {
                    FightType.Sword, new HashSet<int>
                    {
                        68, 97, 190, 207, 265, 279, 324
                    }
                },
                {
                    FightType.Hammer, new HashSet<int>
                    {
                        68, 64, 119, 213
                    }
                },
                {
                    FightType.Spear, new HashSet<int>
                    {
                        2, 4, 25, 64, 70, 76, 78, 84, 90, 94, 119, 127, 140, 172, 180, 183, 184, 187, 195, 213,
                        216, 221, 222, 237, 250, 268, 312, 343
                    }
                },
                {
                    FightType.Mace, new HashSet<int> {90}
                },
                {
                    FightType.Axe, new HashSet<int>
                    {
                        70, 84, 250
                    }
                },
                {
                    FightType.Quarterstaff, new HashSet<int>
                    {
                        140, 172, 183, 187, 222
                    }
                },
                {
                    FightType.Dagger, new HashSet<int>
                    {
                        70, 84, 140, 172, 187, 222
                    }
                }
            };

            // A new dictionary is built on every call, so the instance built in the constructor
            // belongs to this object alone.
            return result;
        }

        #region Specific sections

        /// <summary>
        /// Section 1
        /// </summary>
        public void ParseSection1(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The single choice is created closed; the amulet button then goes at the returned
            // index plus one because of the pre-increment.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            // Size 0 and CanBeDropped false are set through the object initializer before the
            // ItemButton wraps the item, and StorageType.Special keeps it out of the backpack.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(new Item("Platinum Amulet", StorageType.Special)
            {
                Size = 0,
                Description = "An artefact imbued with Old Kingdom magic. It has protective powers.",
                CanBeDropped = false
            })
            {
                Text = "RECORD THE PLATINUM AMULET"
            };
            // This method only builds and places the button; adding the item happens in the page's
            // AddItem_Clicked when it is pressed.
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 11
        /// </summary>
        public void ParseSection11(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Materialised once because the nodes are walked by CreateSpecialSection and then read
            // again by position; on a List, ElementAt is a direct index lookup.
            List<HtmlNode> nodes = enumerable.ToList();
            int buttonIndex = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool> { true });

            // The fourth node (index 3) supplies the riddle text, HTML-decoded so entities show as
            // characters; with fewer than four nodes ElementAt throws ArgumentOutOfRangeException.
            // The 105 is passed to RiddleButton as given, and ParseSection300 reuses this whole
            // layout.
            RiddleButton riddleButton = new RiddleButton(HttpUtility.HtmlDecode(nodes.ElementAt(3).InnerText), 105)
            {
                Text = "ANSWER THE QUESTION"
            };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++buttonIndex, riddleButton);
        }

        /// <summary>
        /// Section 12
        /// </summary>
        public void ParseSection12(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // One open choice; the market is offered whatever the character already carries.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // CreateMealOfGnalia is called five times, giving five list entries from five separate
            // calls.
            MarketButton marketButton =
                new MarketButton(new List<Item> { Item.CreateMealOfGnalia(), Item.CreateMealOfGnalia(), Item.CreateMealOfGnalia(),
                    Item.CreateMealOfGnalia(), Item.CreateMealOfGnalia() });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 14
        /// </summary>
        public void ParseSection14(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The only choice starts open, so recording the key is optional for moving on.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // ParseSection55, 162 and 305 pass this same literal name to HasItem and
            // ParseSection273 removes it by that name, so the string here must stay identical to
            // theirs.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(new Item("Iron Key", StorageType.Backpack))
            {
                Text = "RECORD THE IRON KEY"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 29
        /// </summary>
        public void ParseSection29(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Three choices in order: Kai Alchemy, Rope, and a third that is always open.
            bool alchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            // Scans BackpackObs for an item named exactly "Rope" with ordinal, case-sensitive
            // string equality, so a rope outside the backpack does not count; ParseSection159
            // checks the same item through HasItem instead.
            bool rope = SectionPage.Character.BackpackObs.ToList().Exists(item => item.Name == "Rope");

            // No extra buttons follow, so the returned index is not needed.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { alchemy, rope, true });
        }

        /// <summary>
        /// Section 30
        /// </summary>
        public void ParseSection30(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The single choice stays open while the market is on screen.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // Weapons carry ItemStatus.Equip and a WeaponType, the quiver comes from CreateQuiver
            // with argument 0, and the Blanket is the only entry given an explicit Size, 2.
            MarketButton marketButton =
                new MarketButton(new List<Item>
                {
                    Item.CreateQuiver(0),
                    new Item("Rope", StorageType.Backpack),
                    new Item("3 Arrows", StorageType.Special),
                    new Item("Bow", StorageType.Weapon)
                    {
                        WeaponType = WeaponType.Bow
                    },
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Sword
                    },
                    new Item("Spear", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Spear
                    },
                    new Item("Axe", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Axe
                    },
                    new Item("Leather Tunic", StorageType.Backpack),
                    new Item("Blanket", StorageType.Backpack)
                    {
                        Size = 2
                    }
                });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 36
        /// </summary>
        public void ParseSection36(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The only choice starts closed; the endurance button below is the sole control added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // The page flag is raised before the button exists, the same order every endurance
            // section in this class follows.
            SectionPage.IsLoseEnduranceSection = true;
            // The amount travels in the constructor argument while the label is set separately, so
            // both must be changed together; ParseSection138 and 251 use 2, 296 and 312 use 3.
            LoseEnduranceButton endLossButton = new LoseEnduranceButton(1)
            {
                Text = "LOSE 1 ENDURANCE"
            };
            endLossButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, endLossButton);
        }

        /// <summary>
        /// Section 39
        /// </summary>
        public void ParseSection39(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // The third node (index 2) holds the riddle; here ElementAt runs on the IEnumerable
            // itself, which walks the sequence from its start unless it is already a list. The 20
            // and the Hint are passed as given; sections 293 and 348 call this method, and
            // ParseSection256 builds the same riddle from node 1.
            RiddleButton riddleButton = new RiddleButton(HttpUtility.HtmlDecode(enumerable.ElementAt(2).InnerText), 20)
            {
                Text = "ANSWER THE QUESTION",
                Hint = "The distance in miles that you travelled aboard the Cloud-dancer, from the Kai Monastery to the Shezar Hills, is 1000"
            };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++buttonIndex, riddleButton);
        }

        /// <summary>
        /// Section 42
        /// </summary>
        public void ParseSection42(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The second choice depends on a bow item; this local checks IsBow, not the arrow
            // count.
            bool hasBow = SectionPage.Character.Items.Any(i => i.IsBow());
            // The first and third choices are always open; only the middle one follows hasBow.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, hasBow, true });
        }

        /// <summary>
        /// Section 49
        /// </summary>
        public void ParseSection49(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Read once; a null here selects the path with no confiscation button.
            Item weaponItem = SectionPage.Character.KaiWeapon;
            // Completing book 4 decides which of the two choices opens.
            bool hasCompletedBook4 = SectionPage.Character.CompletedBooksList.Contains(4);

            // With a Kai weapon, both choices are built closed and the book 4 pair goes into
            // SecondEnabledState beside a confiscate button; without one, the pair is passed
            // straight to CreateSpecialSection. E.g. weapon held and book 4 completed: initial
            // flags false and false, then SecondEnabledState true on choice 0 and false on choice
            // 1.
            if (weaponItem != null)
            {
                int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

                // ElementAt(1) throws if NextSectionButtons holds fewer than two buttons, so the
                // section must have two choices for this to work.
                SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = hasCompletedBook4;
                SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = !hasCompletedBook4;

                // Raised only on this branch; a character without a Kai weapon never gets the flag
                // in this section.
                SectionPage.IsConfiscateItemsSection = true;
                // Only the Kai weapon item is handed to the button. ParseSection153 treats an item
                // with IsConfiscated set as unavailable, and ParseSection341 offers
                // RetrieveConfiscatedItems_Clicked.
                ConfiscateItemsButton confiscateItemsButton = new ConfiscateItemsButton(weaponItem)
                {
                    Text = "CONFISCATE ITEMS"
                };
                confiscateItemsButton.Clicked += SectionPage.ConfiscateItems_Clicked;
                sectionArea.Children.Insert(++buttonIndex, confiscateItemsButton);
            }
            else
            {
                // Same pair as the other branch, applied at creation so exactly one choice opens
                // at once.
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasCompletedBook4, !hasCompletedBook4 });
            }
        }

        /// <summary>
        /// Section 53
        /// </summary>
        public void ParseSection53(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The single choice is open, so taking the decanter is optional; ParseSection116 calls
            // this method unchanged.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            UIL.Buttons.ItemButton addItemButton = new ItemButton(Item.CreateLaumspurDecanter())
            {
                Text = "RECORD THE LAUMSPUR DECANTER"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 55
        /// </summary>
        public void ParseSection55(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Two separate lookups, since both keys may be held at once.
            bool ironKey = SectionPage.Character.HasItem("Iron Key");
            bool copperKey = SectionPage.Character.HasItem("Copper Key");

            // Three choices: Iron Key, Copper Key, and an always-open fallback; holding both keys
            // opens the first two together.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { ironKey, copperKey, true });
        }

        /// <summary>
        /// Section 57
        /// </summary>
        public void ParseSection57(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed, and the only control added is the random number button.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            // Disciplines and DisciplineBonuses are parallel lists read by position, here Grand
            // Nexus with 3; ItemBonuses maps an item name to a bonus, Dagger and Spike at 1 each.
            // ParseSection108 reuses this exact button.
            RandomNumberButton randomNumberButton = new RandomNumberButton
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines> { Disciplines.GrandNexus },
                DisciplineBonuses = new List<int> { 3 },
                ItemBonuses = new Dictionary<string, int> { { "Dagger", 1 }, { "Spike", 1 } }
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonIndex, randomNumberButton);
        }

        /// <summary>
        /// Section 60
        /// </summary>
        public void ParseSection60(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Read before the layout is built, although it is used only once NextSectionButtons
            // exists.
            bool grandNexus = SectionPage.Character.HasActiveDiscipline(Disciplines.GrandNexus);

            // Both choices start closed; the Grand Nexus result goes into SecondEnabledState
            // instead.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // Complementary values, so exactly one of the two choices carries true: choice 0 with
            // Grand Nexus, choice 1 without.
            SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = grandNexus;
            SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = !grandNexus;

            // The brooch is StorageType.Special with only a Description set; Size and CanBeDropped
            // keep their defaults, unlike the amulet in ParseSection1.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(new Item("Wolf Brooch", StorageType.Special)
            {
                Description = "The personal mark of Lone Wolf"
            })
            {
                // The label is the only Text override; the item name itself comes from the Item
                // constructor.
                Text = "RECORD WOLF BROOCH"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 66
        /// </summary>
        public void ParseSection66(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // One open choice; the market sits right after the returned index.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // The two Spear entries are distinct Item instances created separately, each its own
            // list entry. ParseSection339 calls this method unchanged.
            MarketButton marketButton =
                new MarketButton(new List<Item>
                {
                    new Item("Spear", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Spear
                    },
                    new Item("Spear", StorageType.Weapon, ItemStatus.Equip)
                    {
                        WeaponType = WeaponType.Spear
                    },
                    new Item("Bone Dice", StorageType.Backpack)
                });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 67
        /// </summary>
        public void ParseSection67(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Exactly one choice opens at creation: choice 0 when 4 is in CompletedBooksList,
            // choice 1 otherwise; sections 132 and 325 call this method.
            bool hasCompletedBook4 = SectionPage.Character.CompletedBooksList.Contains(4);
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasCompletedBook4, !hasCompletedBook4 });
        }

        /// <summary>
        /// Section 79
        /// </summary>
        public void ParseSection79(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // A one-item market with an open choice; ParseSection163 offers the same obhantor
            // factory item next to satchwort.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            MarketButton marketButton =
                new MarketButton(new List<Item> { Item.CreateObhantor() });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 84
        /// </summary>
        public void ParseSection84(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; only the fight button is added after them.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // The page's fight flag is raised before the button is built, as in every fight
            // section here.
            SectionPage.IsFightSection = true;
            // This overload takes the name, two numbers, two bools and the current section, and
            // EvasionLength is set after construction; sections 140, 183 and 187 use the same
            // overload, while the Skryza fights use the one ending in CurrentSection and 0.
            FightButton fightButton = new FightButton("Urgaroh", 42, 40, true, false, SectionPage.CurrentSection)
            {
                EvasionLength = 3
            };
            // Handled by Fight_Clicked; ParseSection237 uses RoundsFight_Clicked instead.
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 89
        /// </summary>
        public void ParseSection89(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; the random button is the only control added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            // EndLowValue, EndLowChange and IsRandomEndurance are set together here and in
            // sections 235, 241 and 320, each with its own pair: 20 and -1 here, 25 and -1, 25 and
            // -2, and 15 and -2 there; GrandHuntmastery contributes 1.
            RandomNumberButton randomNumberButton = new RandomNumberButton
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery },
                DisciplineBonuses = new List<int> { 1 },
                EndLowValue = 20,
                EndLowChange = -1,
                IsRandomEndurance = true
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonIndex, randomNumberButton);
        }

        /// <summary>
        /// Section 97
        /// </summary>
        public void ParseSection97(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed and the fight is the only control added; ParseSection279
            // calls this method.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            // The Skryza fights differ only in numbers: 48 and 40 with EvasionLength 5 here, the
            // same 48 and 40 with 6 in ParseSection265, and the wounded ones in sections 190, 207
            // and 324 with 44, 46 and 45 against 40 and EvasionLength 4.
            FightButton fightButton = new FightButton("Skryza", 48, 40, SectionPage.CurrentSection, 0)
            {
                EvasionLength = 5
            };
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 101
        /// </summary>
        public void ParseSection101(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // ParseSection330 calls this method, so both sections get the same market and gold
            // button.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // The halberd is offered under the Spear WeaponType, so any weapon-type logic treats
            // it as a spear.
            MarketButton marketButton =
                new MarketButton(new List<Item>
                {
                    new Item("Iron Key", StorageType.Backpack),
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Sword},
                    new Item("Halberd (Spear)", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Spear},
                    new Item("Meal", StorageType.Backpack),
                    new Item("2 Arrows", StorageType.Special)
                });
            marketButton.Clicked += SectionPage.Market_Clicked;
            // The market takes the first slot after the returned index, and the second
            // pre-increment puts the gold button directly below it.
            sectionArea.Children.Insert(++buttonIndex, marketButton);

            // The amount sits in the constructor argument while the label restates it, so both
            // must change together.
            UIL.Buttons.ChangeGoldButton changeGoldButton = new ChangeGoldButton(2)
            {
                Text = "ADD 2 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++buttonIndex, changeGoldButton);
        }

        /// <summary>
        /// Section 103
        /// </summary>
        public void ParseSection103(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed and only the alchemy result stored below opens one.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            bool hasAlchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);

            // Complementary: choice 0 with Kai Alchemy, choice 1 without.
            SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = hasAlchemy;
            SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = !hasAlchemy;

            // Raised before the removal button is built, and the endurance flag is raised too, so
            // this section sets two flags on the page.
            SectionPage.IsDeleteBackpackItemSection = true;

            // Positions are fixed from the backpack count at parse time, last first: with 4 items
            // the list is {3, 0}; with 1 item it is {0, 0}; with an empty backpack the first entry
            // is -1.
            BackpackRemoveButton backpackRemoveButton = new BackpackRemoveButton(new List<int> {
                SectionPage.Character.BackpackObs.Count -1, 0 })
            {
                // The label names first and last, which matches index 0 and Count - 1 only when
                // the items are counted from zero.
                Text = "REMOVE FIRST AND LAST BACKPACK ITEM"
            };
            backpackRemoveButton.Clicked += SectionPage.DeleteBackpackItems_Clicked;
            sectionArea.Children.Insert(++buttonIndex, backpackRemoveButton);

            // Inserted after the removal button, so it appears below it.
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(1)
            {
                Text = "LOSE 1 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);
        }

        /// <summary>
        /// Section 108
        /// </summary>
        public void ParseSection108(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Reuses the Grand Nexus, Dagger and Spike bonuses of ParseSection57 exactly.
            ParseSection57(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 109
        /// </summary>
        public void ParseSection109(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // One open choice; the market follows it directly.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // The Copper Key offered here is what ParseSection55 and 125 test with HasItem, and
            // the Black Amulet comes from the same factory as in ParseSection122.
            MarketButton marketButton =
                new MarketButton(new List<Item>
                {
                    new Item("3 Arrows", StorageType.Special),
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Sword},
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Sword},
                    new Item("Axe", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Axe},
                    new Item("Dagger", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Dagger},
                    new Item("Rope", StorageType.Backpack),
                    new Item("Tinderbox", StorageType.Backpack),
                    new Item("Copper Key", StorageType.Backpack),
                    new Item("Torch", StorageType.Backpack),
                    Item.CreateBlackAmulet()
                });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 116
        /// </summary>
        public void ParseSection116(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same decanter offer as ParseSection53.
            ParseSection53(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 122
        /// </summary>
        public void ParseSection122(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The single choice stays open, so keeping the amulet is optional.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // ParseSection243 opens its choices on HasItem("Black Amulet") and ParseSection156
            // removes it by that name, so the factory's item name has to match that literal.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(Item.CreateBlackAmulet())
            {
                Text = "KEEP THE BLACK AMULET"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 125
        /// </summary>
        public void ParseSection125(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Tested by name through HasItem, in contrast to the backpack scan in ParseSection29.
            bool copperKey = SectionPage.Character.HasItem("Copper Key");

            // The second choice is always open; the first needs the Copper Key.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { copperKey, true });
        }

        /// <summary>
        /// Section 128
        /// </summary>
        public void ParseSection128(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The single choice starts closed and the odd/even button is the only control added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            // The two numbers are the same as in ParseSection151 but in swapped order; the label
            // does not state either value.
            OddEvenEnduranceLossButton loseEnduranceButton = new OddEvenEnduranceLossButton(5, 3)
            {
                Text = "PICK A NUMBER"
            };
            loseEnduranceButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);
        }

        /// <summary>
        /// Section 130
        /// </summary>
        public void ParseSection130(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice; the same CreateTortwich factory also supplies the market in
            // ParseSection234.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // Wrapped in an ItemButton, so recording it goes through AddItem_Clicked like the
            // other recorded items.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(Item.CreateTortwich())
            {
                Text = "RECORD THE TORTWICH"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 132
        /// </summary>
        public void ParseSection132(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same book 4 rule as ParseSection67.
            ParseSection67(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 138
        /// </summary>
        public void ParseSection138(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The single choice starts closed; only the endurance button is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            // The label reads DEDUCT rather than LOSE, but the amount, 2, is in the constructor
            // argument as elsewhere.
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(2)
            {
                Text = "DEDUCT 2 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);
        }

        /// <summary>
        /// Section 140
        /// </summary>
        public void ParseSection140(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices for sections 172 and 222 come from here, since both call this method.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            SectionPage.IsFightSection = true;
            // Same foe name as ParseSection187 but with 55 and 43 instead of 52 and 40; no
            // EvasionLength is set on this fight.
            FightButton fightButton = new FightButton("Xaol Zombie (possessed by Zorkaan)", 55, 43, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 141
        /// </summary>
        public void ParseSection141(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; only the removal button follows.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsDeleteBackpackItemSection = true;
            // Positions are zero-based, as in ParseSection103 where 0 pairs with FIRST, and listed
            // higher first: 2 is the third item and 1 the second, matching the label.
            // ParseSection292 calls this method.
            BackpackRemoveButton backpackRemoveButton = new BackpackRemoveButton(new List<int> { 2, 1 })
            {
                Text = "REMOVE SECOND AND THIRD BACKPACK ITEM"
            };
            backpackRemoveButton.Clicked += SectionPage.DeleteBackpackItems_Clicked;
            sectionArea.Children.Insert(++buttonIndex, backpackRemoveButton);
        }

        /// <summary>
        /// Section 144
        /// </summary>
        public void ParseSection144(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; ParseSection329 calls this method.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            // GrandHuntmastery adds 2, and ItemBonuses gives 1 for an item named "Rope".
            RandomNumberButton randomNumberButton = new RandomNumberButton
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery },
                DisciplineBonuses = new List<int> { 2 },
                ItemBonuses = new Dictionary<string, int> { { "Rope", 1 } }
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonIndex, randomNumberButton);
        }

        /// <summary>
        /// Section 151
        /// </summary>
        public void ParseSection151(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The single choice starts closed.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            // The numbers appear as 3 and 5 here but 5 and 3 in ParseSection128; only the order
            // differs.
            OddEvenEnduranceLossButton loseEnduranceButton = new OddEvenEnduranceLossButton(3, 5)
            {
                Text = "PICK A NUMBER"
            };
            loseEnduranceButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);
        }

        /// <summary>
        /// Section 153
        /// </summary>
        public void ParseSection153(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // An item counts when it has a KaiWeaponType and is not flagged IsConfiscated, so a
            // Kai weapon marked confiscated sends the player to the second choice.
            bool kaiWeapon = SectionPage.Character.Items.Any(i => !i.IsConfiscated && i.KaiWeaponType.HasValue);

            // Complementary pair, so exactly one choice opens.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { kaiWeapon, !kaiWeapon });
        }

        /// <summary>
        /// Section 156
        /// </summary>
        public void ParseSection156(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // All three choices start closed; the endurance and random buttons are the only
            // controls added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });
            // Runs during parsing, not on a click, so the Black Amulet is gone as soon as this
            // section is laid out.
            SectionPage.Character.RemoveItem("Black Amulet");

            // Flag and button are added before the random button, so they appear above it.
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(1)
            {
                Text = "LOSE 1 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);

            // This section sets both the endurance and the random flags on the page.
            SectionPage.IsRandomSection = true;
            // Created disabled with no Text; it is also stored on SectionPage.RandomNumberButton,
            // giving the page a reference to it after this method returns.
            RandomNumberButton randomButton = new RandomNumberButton { IsEnabled = false };
            SectionPage.RandomNumberButton = randomButton;
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonIndex, randomButton);
        }

        /// <summary>
        /// Section 159
        /// </summary>
        public void ParseSection159(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Three choices start closed; SecondEnabledState is set below only on the first two,
            // the third gets no value here.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            bool alchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            // Uses HasItem, unlike the backpack-only scan for the same item in ParseSection29.
            bool rope = SectionPage.Character.HasItem("Rope");

            // Independent values, not complementary: both, one or neither can be true.
            SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = alchemy;
            SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = rope;

            // The endurance flag and button come after the choice setup, as in ParseSection294.
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(1)
            {
                Text = "LOSE 1 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);
        }

        /// <summary>
        /// Section 162
        /// </summary>
        public void ParseSection162(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Checked by name with HasItem; ParseSection305 calls this method.
            bool ironKey = SectionPage.Character.HasItem("Iron Key");

            // The second choice is always open.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { ironKey, true });
        }

        /// <summary>
        /// Section 163
        /// </summary>
        public void ParseSection163(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // One open choice; the market follows it.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            MarketButton marketButton =
                new MarketButton(new List<Item> { Item.CreateObhantor(), Item.CreateSatchwort() });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 172
        /// </summary>
        public void ParseSection172(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same Xaol Zombie fight as ParseSection140.
            ParseSection140(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 181
        /// </summary>
        public void ParseSection181(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // A snapshot of the backpack, taken once so the count and the list handed to the
            // button agree.
            var backpackItems = SectionPage.Character.BackpackObs.ToList();
            // The only choice opens exactly when the backpack is empty: with 0 items it is open
            // and no button is added; with 3 items it starts closed and the removal button offers
            // those 3.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { backpackItems.Count == 0 });

            if (backpackItems.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;
                // Allows one item to be chosen, and only from StorageType.Backpack.
                var choosableBackpack = new Dictionary<StorageType, int> { { StorageType.Backpack, 1 } };
                // Holds the snapshot list, so items added after parsing are not offered.
                ItemRemovalButton backpackButton = new ItemRemovalButton(backpackItems, choosableBackpack)
                {
                    Text = "CHOOSE 1 BACKPACK ITEM"
                };
                backpackButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++buttonIndex, backpackButton);
            }
        }

        /// <summary>
        /// Section 183
        /// </summary>
        public void ParseSection183(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Single closed choice, and the fight is the only control added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            SectionPage.IsFightSection = true;
            // Uses the two-bool overload, with both bools true as in ParseSection140.
            FightButton fightButton = new FightButton("Xaol’s Skeleton Guards", 45, 35, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 185
        /// </summary>
        public void ParseSection185(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Single closed choice; the discipline button is the only control added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // A plain ButtonWithPadding carries no data, so the choice of discipline is left
            // entirely to LoseDiscipline_Clicked.
            SectionPage.IsLoseDisciplineSection = true;
            ButtonWithPadding loseDisciplineButton = new ButtonWithPadding
            {
                Text = "CHOOSE DISCIPLINE"
            };
            loseDisciplineButton.Clicked += SectionPage.LoseDiscipline_Clicked;
            sectionArea.Children.Insert(++buttonIndex, loseDisciplineButton);
        }

        /// <summary>
        /// Section 187
        /// </summary>
        public void ParseSection187(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Single closed choice; only the fight is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            SectionPage.IsFightSection = true;
            // The same foe as ParseSection140 but with 52 and 40.
            FightButton fightButton = new FightButton("Xaol Zombie (possessed by Zorkaan)", 52, 40, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 190
        /// </summary>
        public void ParseSection190(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; only the fight is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            SectionPage.IsFightSection = true;
            // Wounded Skryza with 44 and 40; see ParseSection97 for the other Skryza variants.
            FightButton fightButton = new FightButton("Skryza (wounded)", 44, 40, SectionPage.CurrentSection, 0)
            {
                EvasionLength = 4
            };
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 200
        /// </summary>
        public void ParseSection200(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The buds are given in ParseSection202 under this same name.
            bool dargorseBuds = SectionPage.Character.HasItem("Dargorse Buds");

            // Exactly one of the two choices opens.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { dargorseBuds, !dargorseBuds });
        }

        /// <summary>
        /// Section 202
        /// </summary>
        public void ParseSection202(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice, so taking the buds is optional.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // Stored as a backpack item named "Dargorse Buds", the name ParseSection200 checks.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(new Item("Dargorse Buds", StorageType.Backpack))
            {
                Text = "RECORD THE DARGORSE BUDS"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 207
        /// </summary>
        public void ParseSection207(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; only the fight is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            SectionPage.IsFightSection = true;
            // Wounded Skryza with 46 and 40 and EvasionLength 4.
            FightButton fightButton = new FightButton("Skryza (wounded)", 46, 40, SectionPage.CurrentSection, 0)
            {
                EvasionLength = 4
            };
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 209
        /// </summary>
        public void ParseSection209(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice; the potion comes from its factory rather than an inline Item.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            UIL.Buttons.ItemButton addItemButton = new ItemButton(Item.CreatePotionOfFinglas())
            {
                Text = "RECORD POTION OF FINGLAS"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 213
        /// </summary>
        public void ParseSection213(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Single closed choice; the discard and fight buttons follow it in that order.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            SectionPage.IsItemRemovalSection = true;
            // Removes by name and storage, "Kraan Pipe" from the backpack, the name
            // ParseSection246 records and ParseSection345 tests.
            UIL.Buttons.RemoveItemButton removeItemButton = new RemoveItemButton("Kraan Pipe", StorageType.Backpack)
            {
                Text = "DISCARD THE KRAAN PIPE"
            };
            removeItemButton.Clicked += SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++buttonIndex, removeItemButton);

            // Both the removal and the fight flags end up raised for this section.
            SectionPage.IsFightSection = true;
            // Built disabled and kept on SectionPage.FightButton, so the page holds a reference to
            // it; ParseSection312 does the same.
            SectionPage.FightButton = new FightButton("Helkona Kraan", 38, 40, SectionPage.CurrentSection, 0)
            {
                IsEnabled = false
            };
            SectionPage.FightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, SectionPage.FightButton);
        }

        /// <summary>
        /// Section 219
        /// </summary>
        public void ParseSection219(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice; the riddle is the only control added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // Reads the second node (index 1) directly from the sequence, and 12 is passed as
            // given.
            RiddleButton riddleButton = new RiddleButton(HttpUtility.HtmlDecode(enumerable.ElementAt(1).InnerText), 12)
            {
                Text = "ANSWER THE QUESTION"
            };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++buttonIndex, riddleButton);
        }

        /// <summary>
        /// Section 222
        /// </summary>
        public void ParseSection222(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same Xaol Zombie fight as ParseSection140.
            ParseSection140(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 234
        /// </summary>
        public void ParseSection234(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice; the market follows it.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            MarketButton marketButton =
                new MarketButton(new List<Item> { Item.CreateVenell(), Item.CreateTortwich() });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 235
        /// </summary>
        public void ParseSection235(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // All three choices start closed; only the random button is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });
            // Same as ParseSection89 except EndLowValue is 25.
            RandomNumberButton randomNumberButton = new RandomNumberButton
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery },
                DisciplineBonuses = new List<int> { 1 },
                EndLowValue = 25,
                EndLowChange = -1,
                IsRandomEndurance = true
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonIndex, randomNumberButton);
        }

        /// <summary>
        /// Section 237
        /// </summary>
        public void ParseSection237(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; only the fight is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            SectionPage.IsFightSection = true;
            // RoundsForNextSection replaces the EvasionLength used by the other fights.
            FightButton fightButton = new FightButton("Akataz", 25, 20, SectionPage.CurrentSection, 0)
            {
                RoundsForNextSection = 3
            };
            // Wired to RoundsFight_Clicked rather than Fight_Clicked, the only fight in this class
            // to do so.
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 241
        /// </summary>
        public void ParseSection241(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // All three choices start closed; ParseSection273 calls this method and then removes a
            // key.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });
            // Grand Huntmastery adds 2 here, and EndLowChange is -2 instead of the -1 used in
            // ParseSection235.
            RandomNumberButton randomNumberButton = new RandomNumberButton
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery },
                DisciplineBonuses = new List<int> { 2 },
                EndLowValue = 25,
                EndLowChange = -2,
                IsRandomEndurance = true
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonIndex, randomNumberButton);
        }

        /// <summary>
        /// Section 243
        /// </summary>
        public void ParseSection243(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Tested by name, the item that ParseSection122 adds and ParseSection156 removes.
            bool blackAmulet = SectionPage.Character.HasItem("Black Amulet");

            // Exactly one of the two choices opens.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { blackAmulet, !blackAmulet });
        }

        /// <summary>
        /// Section 246
        /// </summary>
        public void ParseSection246(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice, so taking the pipe is optional.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // Stored in the backpack under the name that ParseSection213 removes and
            // ParseSection345 tests.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(new Item("Kraan Pipe", StorageType.Backpack))
            {
                Text = "RECORD THE KRAAN PIPE"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 251
        /// </summary>
        public void ParseSection251(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; the endurance and meal buttons follow in that order.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // This section raises both the endurance and the meal flags on the page.
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(2)
            {
                Text = "LOSE 2 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            // The meal button carries no data; eating is handled entirely by MealClicked.
            ButtonWithPadding mealButton = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };
            mealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++buttonIndex, mealButton);
        }

        /// <summary>
        /// Section 256
        /// </summary>
        public void ParseSection256(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice; the riddle is the only control added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // Same riddle as ParseSection39 built from the second node (index 1) instead of the
            // third.
            RiddleButton riddleButton = new RiddleButton(HttpUtility.HtmlDecode(enumerable.ElementAt(1).InnerText), 20)
            {
                Text = "ANSWER THE QUESTION",
                Hint = "The distance in miles that you travelled aboard the Cloud-dancer, from the Kai Monastery to the Shezar Hills, is 1000"
            };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++buttonIndex, riddleButton);
        }

        /// <summary>
        /// Section 262
        /// </summary>
        public void ParseSection262(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Passed straight into the flags, so exactly one choice opens at creation.
            bool herbmastery = SectionPage.Character.HasActiveDiscipline(Disciplines.Herbmastery);
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { herbmastery, !herbmastery });

            // The market of two Meal entries is added whether or not Herbmastery is active.
            MarketButton marketButton =
                new MarketButton(new List<Item> { new Item("Meal", StorageType.Backpack), new Item("Meal", StorageType.Backpack) });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 265
        /// </summary>
        public void ParseSection265(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; only the fight is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            // Same numbers as ParseSection97 but EvasionLength 6.
            FightButton fightButton = new FightButton("Skryza", 48, 40, SectionPage.CurrentSection, 0)
            {
                EvasionLength = 6
            };
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 273
        /// </summary>
        public void ParseSection273(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The full ParseSection241 layout is built first: three closed choices and its random
            // button.
            ParseSection241(enumerable, sectionArea);
            // Removal happens during parsing, after the layout, so the Iron Key is gone as soon as
            // this section appears.
            SectionPage.Character.RemoveItem("Iron Key");
        }

        /// <summary>
        /// Section 276
        /// </summary>
        public void ParseSection276(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Only a positive arrow count opens choice 0; the second choice is always open.
            bool arrows = SectionPage.Character.Arrows > 0;
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { arrows, true });
            // Set after CreateSpecialSection, the point where the other methods also read
            // NextSectionButtons; only choice 0 is marked.
            SectionPage.NextSectionButtons.ElementAt(0).UseArrow = true;
        }

        /// <summary>
        /// Section 279
        /// </summary>
        public void ParseSection279(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same Skryza fight as ParseSection97.
            ParseSection97(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 292
        /// </summary>
        public void ParseSection292(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same backpack removal as ParseSection141.
            ParseSection141(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 293
        /// </summary>
        public void ParseSection293(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same riddle as ParseSection39.
            ParseSection39(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 294
        /// </summary>
        public void ParseSection294(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Read before layout; used once NextSectionButtons exists.
            bool hasCompletedBook4 = SectionPage.Character.CompletedBooksList.Contains(4);
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // Complementary: choice 0 with book 4 completed, choice 1 without.
            SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = hasCompletedBook4;
            SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = !hasCompletedBook4;

            // The endurance button follows the choice setup.
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(1)
            {
                Text = "LOSE 1 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);
        }

        /// <summary>
        /// Section 296
        /// </summary>
        public void ParseSection296(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Single closed choice; the endurance and discipline buttons follow in that order.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // This section raises both the endurance and the discipline flags.
            SectionPage.IsLoseEnduranceSection = true;
            // Lose 3; the label restates the constructor argument.
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3)
            {
                Text = "LOSE 3 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);

            SectionPage.IsLoseDisciplineSection = true;
            // A plain ButtonWithPadding; LoseDiscipline_Clicked does the work, as in
            // ParseSection185.
            ButtonWithPadding disciplineButton = new ButtonWithPadding
            {
                Text = "CHOOSE DISCIPLINE"
            };
            disciplineButton.Clicked += SectionPage.LoseDiscipline_Clicked;
            sectionArea.Children.Insert(++buttonIndex, disciplineButton);
        }

        /// <summary>
        /// Section 300
        /// </summary>
        public void ParseSection300(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same riddle as ParseSection11, read from the fourth node.
            ParseSection11(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 302
        /// </summary>
        public void ParseSection302(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Used both for the initial flags and for SecondEnabledState below, with the same
            // complementary values each time.
            bool telegnosis = SectionPage.Character.HasActiveDiscipline(Disciplines.Telegnosis);
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { telegnosis, !telegnosis });

            // Repeats the initial pair, so the stored state matches what the choices were created
            // with.
            SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = telegnosis;
            SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = !telegnosis;

            // The same name that ParseSection55 and 125 test with HasItem.
            UIL.Buttons.ItemButton addItemButton = new ItemButton(new Item("Copper Key", StorageType.Backpack))
            {
                Text = "RECORD THE COPPER KEY"
            };
            addItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonIndex, addItemButton);
        }

        /// <summary>
        /// Section 305
        /// </summary>
        public void ParseSection305(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same Iron Key rule as ParseSection162.
            ParseSection162(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 312
        /// </summary>
        public void ParseSection312(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Single closed choice; the endurance and fight buttons follow in that order.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            // No Text is set here, so this button keeps the default label of LoseEnduranceButton.
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3);
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonIndex, loseEnduranceButton);

            SectionPage.IsFightSection = true;
            // Built disabled and kept on SectionPage.FightButton, as in ParseSection213.
            SectionPage.FightButton = new FightButton("Hammerland Bandits", 32, 36, SectionPage.CurrentSection, 0)
            {
                IsEnabled = false
            };
            SectionPage.FightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, SectionPage.FightButton);
        }

        /// <summary>
        /// Section 320
        /// </summary>
        public void ParseSection320(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // All three choices start closed; only the random button is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });
            // Two disciplines each with its own bonus, read by position: Assimilance 2 and
            // GrandHuntmastery 1.
            RandomNumberButton randomNumberCButton = new RandomNumberButton
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines> { Disciplines.Assimilance, Disciplines.GrandHuntmastery },
                DisciplineBonuses = new List<int> { 2, 1 },
                EndLowValue = 15,
                EndLowChange = -2,
                IsRandomEndurance = true
            };
            randomNumberCButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonIndex, randomNumberCButton);
        }

        /// <summary>
        /// Section 324
        /// </summary>
        public void ParseSection324(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices start closed; only the fight is added.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            SectionPage.IsFightSection = true;
            // Wounded Skryza with 45 and 40 and EvasionLength 4.
            FightButton fightButton = new FightButton("Skryza (wounded)", 45, 40, SectionPage.CurrentSection, 0)
            {
                EvasionLength = 4
            };
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonIndex, fightButton);
        }

        /// <summary>
        /// Section 325
        /// </summary>
        public void ParseSection325(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same book 4 rule as ParseSection67.
            ParseSection67(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 329
        /// </summary>
        public void ParseSection329(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same random button as ParseSection144.
            ParseSection144(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 330
        /// </summary>
        public void ParseSection330(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same market and gold button as ParseSection101.
            ParseSection101(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 333
        /// </summary>
        public void ParseSection333(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Open choice; the market follows it.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // Two Meal entries and two Sword entries are separate Item instances, each a list
            // entry of its own.
            MarketButton marketButton =
                new MarketButton(new List<Item>
                {
                    new Item("Meal", StorageType.Backpack),
                    new Item("Meal", StorageType.Backpack),
                    new Item("3 Arrows", StorageType.Special),
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Sword},
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Sword},
                    new Item("Axe", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Axe},
                    new Item("Dagger", StorageType.Weapon, ItemStatus.Equip){WeaponType = WeaponType.Dagger},
                    new Item("Candlestick", StorageType.Backpack),
                    new Item("Pewter Goblet", StorageType.Backpack),
                    new Item("Dining Fork", StorageType.Backpack),
                    new Item("Bottle of Wine", StorageType.Backpack),
                    new Item("Torch", StorageType.Backpack)
                });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonIndex, marketButton);
        }

        /// <summary>
        /// Section 339
        /// </summary>
        public void ParseSection339(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same spear and dice market as ParseSection66.
            ParseSection66(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 341
        /// </summary>
        public void ParseSection341(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both choices are open, so retrieving items is optional.
            int buttonIndex = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, true });

            // A plain button carrying no item list; RetrieveConfiscatedItems_Clicked decides what
            // comes back, while ParseSection49 offers ConfiscateItems_Clicked.
            ButtonWithPadding retrieveItemsButton = new ButtonWithPadding
            {
                Text = "RETRIEVE CONFISCATED ITEMS"
            };
            retrieveItemsButton.Clicked += SectionPage.RetrieveConfiscatedItems_Clicked;
            sectionArea.Children.Insert(++buttonIndex, retrieveItemsButton);
        }

        /// <summary>
        /// Section 345
        /// </summary>
        public void ParseSection345(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Tested by name, the item ParseSection246 adds and ParseSection213 discards.
            bool kraanPipe = SectionPage.Character.HasItem("Kraan Pipe");

            // Exactly one of the two choices opens.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { kraanPipe, !kraanPipe });
        }

        /// <summary>
        /// Section 348
        /// </summary>
        public void ParseSection348(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Same riddle as ParseSection39.
            ParseSection39(enumerable, sectionArea);
        }
        #endregion
    }
}
