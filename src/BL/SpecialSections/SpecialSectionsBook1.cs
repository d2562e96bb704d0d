/*
 * Builds the interactive part of individual gamebook sections. Each public method first passes the
 * section's HTML nodes and a list of enabled flags to SectionParser.CreateSpecialSection, which
 * fills the StackLayout and returns a row index. The method then inserts its own controls (fight,
 * gold, item, market, riddle, random-number and entry controls) one after another below that
 * index, wiring each to a handler on SectionPage. All methods share the SectionPage flags and the
 * character read once at construction, so every condition reflects the character's state when the
 * section is built, not when a button is later pressed.
 */
using System;
using Xamarin.Forms;

namespace LoneWolf.Droid.BL.SpecialSections
{
    using System.Collections.Generic;
    using System.Linq;
    using Helpers;
    using UIL.Buttons;
    using UIL.Controls;
    using HtmlAgilityPack;
    using UIL.Pages;

    /// <summary>
    /// Holds one ParseSectionN method per special section. Several of them only forward to another
    /// method so that sections with the same layout share one builder; changing the target method
    /// changes every section that forwards to it.
    /// </summary>
    public class SpecialSectionsBook1 : ISpecialSections
    {
        /// <summary>
        /// Taken from SectionPage.Character in the constructor and readonly, so assigning a
        /// different SectionPage later leaves this pointing at the first page's character. Gold,
        /// item, bow and discipline checks all read it at build time.
        /// </summary>
        readonly Character _character;
        /// <summary>
        /// Every handler subscription and page flag in this class goes through this property. It is
        /// read on each use, so replacing it after construction redirects later sections to the new
        /// page while _character stays unchanged.
        /// </summary>
        public SectionPage SectionPage { get; set; }
        /// <summary>
        /// Every section method starts with CreateSpecialSection on this parser and uses the
        /// returned value as the insertion point for its own controls.
        /// </summary>
        public SectionParser SectionParser { get; set; }
        /// <summary>
        /// Filled once by the constructor from GetKaiWeaponBonuses. The setter is public, so a
        /// caller can swap in its own map. Indexing with a FightType that is not a key throws
        /// KeyNotFoundException; TryGetValue avoids that.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }
        /// <summary>
        /// Expression-bodied and returning a new array, so each read allocates a fresh 10 by 10
        /// table. A caller can change its copy without affecting later reads, but reading it in a
        /// loop allocates on every access. Valid indices are 0 to 9 in both dimensions.
        /// </summary>
        public static int[,] RandomNumberTable =>
                new[,]
                {
                    {3, 5, 0, 1, 6, 2, 9, 7, 8, 1},
                    {0, 3, 0, 1, 7, 4, 8, 1, 6, 5},
                    {7, 8, 2, 9, 5, 0, 4, 6, 1, 4},
                    {6, 3, 7, 6, 1, 5, 8, 0, 5, 1},
                    {4, 7, 9, 4, 2, 6, 0, 3, 9, 3},
                    {2, 4, 4, 7, 8, 0, 7, 5, 0, 6},
                    {9, 3, 6, 0, 5, 8, 2, 4, 9, 2},
                    {7, 4, 6, 7, 8, 5, 9, 1, 2, 5},
                    {5, 1, 4, 8, 2, 5, 4, 6, 2, 8},
                    {8, 7, 2, 6, 5, 4, 1, 8, 5, 0}
                };



        /// <summary>
        /// The assignment order matters. SectionPage must be set before _character is read from it.
        /// </summary>
        public SpecialSectionsBook1(SectionPage sectionPage, SectionParser sectionParser)
        {
            SectionPage = sectionPage;
            SectionParser = sectionParser;
            KaiWeaponBonuses = GetKaiWeaponBonuses();
            // Reads through the property assigned two lines above. Moving this line above that
            // assignment would dereference a null SectionPage and throw NullReferenceException.
            _character = SectionPage.Character;
        }

        /// <summary>
        /// Builds a new dictionary on each call. It has exactly two keys, and each maps to a
        /// HashSet of ints, so membership tests are constant-time and any repeated number would
        /// collapse to one entry. The constructor calls it once and keeps the result in
        /// KaiWeaponBonuses.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            return new Dictionary<FightType, HashSet<int>>{
                { FightType.Assimilance, new HashSet<int>(){  5,   21,  31,  44,  162, 192, 210, 230, 257, 261, 303, 331} },
                { FightType.Telegnosis,  new HashSet<int>(){  43,  60,  94,  120, 204, 248, 266, 279, 300} }
            };
        }

        #region Special Sections
        /// <summary>
        /// Shares section 21's layout, so any edit to ParseSection21 also changes this section.
        /// </summary>
        public void ParseSection331(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection21(enumerable, sectionArea);
        }

        /// <summary>
        /// Builds a section with two choices that both start disabled, plus one fight button.
        /// </summary>
        public void ParseSection21(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both flags are false, so neither choice is enabled by this call; any later enabling
            // must come from the page's fight handling.
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { false, false });
            // ElementAt on NextSectionButtons assumes at least one button exists after
            // CreateSpecialSection; with none, ElementAt throws ArgumentOutOfRangeException.
            SectionPage.NextSectionButtons.ElementAt<NextSectionButton>(0).SecondEnabledState = false;
            // Marks the page as a fight section before the fight button is added, so the page flag
            // is already set when the button appears.
            SectionPage.IsFightSection = true;
            var fightButton = new FightButton("Shadakine Raiders", 36, 40, SectionPage.CurrentSection, 3);
            // Fight_Clicked on the page receives the click; this method keeps no reference to the
            // button.
            fightButton.Clicked += SectionPage.Fight_Clicked;
            // The pre-increment places the button one row below the last row returned by the
            // parser. For example, a returned 5 puts the button at index 5 + 1 = 6.
            sectionArea.Children.Insert(++rowCounter, fightButton);
        }

        /// <summary>
        /// Lets the player pay a cost in gold first, in a backpack item if there is no gold, and
        /// always offers the endurance loss as well.
        /// </summary>
        public void ParseSection338(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // One choice, disabled at build time.
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { false });
            // Set unconditionally because the endurance button below is always added, whatever
            // branch is taken.
            SectionPage.IsLoseEnduranceSection = true;
            // Gold takes priority over items. With 5 crowns and a full backpack, only the gold
            // button appears. With 0 crowns and 2 backpack items, the item-removal button appears.
            // With 0 crowns and an empty backpack, neither does, and only the endurance button is
            // shown.
            if (_character.GoldCrowns != 0)
            {
                var goldButton = new ChangeGoldButton(-1)
                {
                    Text = "DEDUCT 1 GOLD CROWN"
                };
                goldButton.Clicked += SectionPage.ChangeGold_Clicked;
                sectionArea.Children.Insert(++rowCounter, goldButton);
                SectionPage.IsGoldSection = true;
            }
            else if (_character.BackpackObs.Count != 0)
            {
                // Requests a single backpack item to be chosen from the list passed with it.
                var dict = new Dictionary<StorageType, int> { { StorageType.Backpack, 1} };
                // ToList takes a snapshot of the observable backpack, so later additions or
                // removals in the backpack are not reflected in the button's list.
                var items = _character.BackpackObs.ToList();
                    

                var itemButton = new ItemRemovalButton(items, dict)
                {
                    Text = "REMOVE ITEM"
                };
                itemButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++rowCounter, itemButton);
                // Set only in this branch, so the page flag distinguishes the item path from the
                // gold path above.
                SectionPage.IsItemRemovalSection = true;
            }


            // Added after whichever optional button was inserted, so it always sits last. Its
            // index is one more than that button's index, or one more than the parser's row when
            // no optional button was added.
            var enduranceButton = new LoseEnduranceButton(3)
            {
                Text = "LOSE 3 ENDURANCE"
            };
            enduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++rowCounter, enduranceButton);
        }

        /// <summary>
        /// Uses section 143's item-loss layout.
        /// </summary>
        public void ParseSection164(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection143(enumerable, sectionArea);
        }

        /// <summary>
        /// Offers up to one weapon and two backpack items for removal, or simply enables the way on
        /// when the character has nothing that qualifies.
        /// </summary>
        public void ParseSection143(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //do dependancies
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            // Collects the candidate items across two storages. The removal counts per storage are
            // given separately in the dictionary below.
            var items = new List<Item>();

            // Any weapon qualifies; with zero weapons none are offered.
            if (_character.WeaponsObs.Count >= 1)
            {
                items.AddRange(_character.WeaponsObs);
            }

            // The backpack is offered only with two or more items. For example, 1 weapon and 1
            // backpack item yields a list holding only the weapon.
            if (_character.BackpackObs.Count >= 2)
            {
                items.AddRange(_character.BackpackObs);
            }

            // An empty list means nothing can be taken, so no removal button is built.
            if (items.Count != 0)
            {
                // Counts per storage: two from the backpack and one weapon.
                var dict = new Dictionary<StorageType, int> { { StorageType.Backpack, 2 }, { StorageType.Weapon, 1 } };

                var itemButton = new ItemRemovalButton(items, dict)
                                     {
                                         Text = "REMOVE ITEMS"
                                     };
                itemButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++rowCounter, itemButton);
            }
            else
            {
                // The flag passed to CreateSpecialSection was false, so this is the only path that
                // opens the first choice here. For example, 0 weapons and 1 backpack item leave
                // the list empty and enable the button directly.
                SectionPage.NextSectionButtons.ElementAt<NextSectionButton>(0).IsEnabled = true;
            }
           
        }

        /// <summary>
        /// Uses section 34's layout and gold check.
        /// </summary>
        public void ParseSection321(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection34(enumerable, sectionArea);
        }

        /// <summary>
        /// The second choice requires at least 4 gold crowns. For example, 3 crowns give {true,
        /// false} and 4 give {true, true}. The first choice is always enabled.
        /// </summary>
        public void ParseSection34(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //do dependancies
            var enabledStates = new List<bool> { true, _character.GoldCrowns >= 4 };
            // The returned row index is not needed because no extra controls are inserted.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// Sets up two choices with distinct second states, plus an optional removal of two
        /// non-meal backpack items.
        /// </summary>
        public void ParseSection58(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //do dependancies
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, true });
            // Sets SecondEnabledState on the first two next-section buttons right after creation.
            // This requires the parser to have produced at least two buttons, or ElementAt throws.
            SectionPage.NextSectionButtons.ElementAt<NextSectionButton>(0).SecondEnabledState = true;
            SectionPage.NextSectionButtons.ElementAt<NextSectionButton>(1).SecondEnabledState = false;

            var dict = new Dictionary<StorageType, int> { { StorageType.Backpack, 2 } };
            // A snapshot list, so removing meals below does not touch the character's actual
            // backpack.
            var itemsExceptMeal = _character.BackpackObs.ToList();
            // Exact, case-sensitive name match. An item named differently from "Meal" stays in the
            // list.
            itemsExceptMeal.RemoveAll(it => it.Name == "Meal");

            // The button is added only if at least two non-meal items exist. For example, a
            // backpack of Rope, Meal and Meal leaves one item, so no button appears.
            if (itemsExceptMeal.Count >= 2)
            {
                var itemButton = new ItemRemovalButton(itemsExceptMeal, dict)
                {
                    Text = "CHOOSE 2 BACKPACK ITEMS"
                };
                itemButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++rowCounter, itemButton);
            }
        }



        /// <summary>
        /// Builds a selling screen covering special items (except the Moonstone), weapons and
        /// backpack items.
        /// </summary>
        public void ParseSection155(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //do dependancies
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false , false});

            // The Moonstone is removed from the candidate list by exact name, so it is never
            // offered here.
            var specialItems = _character.SpecialItemsObs.ToList();
            specialItems.RemoveAll(it => it.Name == "Moonstone");

            // Order in the combined list is special items, then weapons, then backpack, which is
            // the order the button receives them.
            var items = new List<Item>();
            items.AddRange(specialItems);
            items.AddRange(_character.WeaponsObs.ToList());
            items.AddRange(_character.BackpackObs.ToList());

            // Per-storage counts passed alongside the combined list: Special 10, Backpack 1,
            // Weapon 3.
            var dict = new Dictionary<StorageType, int>
                           {
                               {StorageType.Special, 10},
                               { StorageType.Backpack, 1},
                               {StorageType.Weapon, 3}
                           };

            // The dictionary goes in the third argument position with null in the second, unlike
            // ParseSection143 and ParseSection338, so it selects different ItemRemovalButton
            // behaviour. The button is added even when the list is empty.
            var itemButton = new ItemRemovalButton(items, null, dict)
                                 {
                                     Text = "SELL ITEMS"
                                 };
            itemButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// Offers special items except the Moonstone and the Iron Skull.
        /// </summary>
        public void ParseSection103(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            var specialItems = _character.SpecialItemsObs.ToList();
            // Both names are removed with exact matches, so items with any other name remain
            // offerable.
            specialItems.RemoveAll(it => it.Name == "Moonstone" || it.Name == "Iron Skull");

            // A single entry for the Special storage with count 6.
            var dict = new Dictionary<StorageType, int>
                           {
                               {StorageType.Special, 6},
                           };

            // Here the dictionary is the fourth argument, with nulls in the second and third, a
            // different constructor slot from ParseSection155.
            var itemButton = new ItemRemovalButton(specialItems, null, null, dict)
                                 {
                                     Text = "OFFER SPECIAL ITEMS"
                                 };
            itemButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
            
        }

        /// <summary>
        /// Same pattern as ParseSection103, applied to the whole backpack.
        /// </summary>
        public void ParseSection277(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            // Snapshot of the backpack; no name filtering here.
            var backpack = _character.BackpackObs.ToList();

            var dict = new Dictionary<StorageType, int>
                           {
                               {StorageType.Backpack, 3},
                           };

            // Fourth-argument dictionary with Backpack 3, matching the slot used in
            // ParseSection103.
            var itemButton = new ItemRemovalButton(backpack, null, null, dict)
                                 {
                                     Text = "OFFER BACKPACK ITEMS"
                                 };
            itemButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// Adds a free-entry control for an offering below the section text.
        /// </summary>
        public void ParseSection182(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //offering
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // The page builds the entry layout; this method only positions it one row below the
            // parser's output.
            sectionArea.Children.Insert(++rowCounter, SectionPage.CreateEntryLayout(EntryLayoutType.Offering));
        }

        /// <summary>
        /// Same shape as ParseSection182 with the Donation entry type.
        /// </summary>
        public void ParseSection166(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //donations
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            sectionArea.Children.Insert(++rowCounter, SectionPage.CreateEntryLayout(EntryLayoutType.Donation));
        }

        /// <summary>
        /// Adds a button that removes the first backpack item; the page's handler decides what
        /// "first" means.
        /// </summary>
        public void ParseSection318(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // ButtonWithPadding carries no data of its own, so the handler works only from page
            // and character state.
            var button = new ButtonWithPadding
                         {
                             Text = "DELETE FIRST BACKPACK ITEM",
                         };
            button.Clicked += SectionPage.DeleteFirstBackpackItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, button);
        }

        /// <summary>
        /// Three disabled choices, an endurance entry and a random-number button.
        /// </summary>
        public void ParseSection197(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number
            //later item
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false,
                    false,
                    false,
                });

            // The entry row comes before the random button because both use successive
            // pre-incremented indices.
            sectionArea.Children.Insert(++rowCounter, SectionPage.CreateEntryLayout(EntryLayoutType.Endurance));

            // Stored on the page so the page's handlers can reach this instance; each section that
            // assigns it replaces the previous reference.
            SectionPage.RandomNumberButton = new RandomNumberButton();
            SectionPage.RandomNumberButton.Clicked += SectionPage.RandomClicked;
            // Starts disabled and this method does not enable it.
            SectionPage.RandomNumberButton.IsEnabled = false;
            SectionPage.RandomNumberButton.Text = "PICK A NUMBER";
            sectionArea.Children.Insert(++rowCounter, SectionPage.RandomNumberButton);
        }

        /// <summary>
        /// Same layout as ParseSection197, but the random button carries a discipline bonus.
        /// </summary>
        public void ParseSection51(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //Enter endurance
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            sectionArea.Children.Insert(++rowCounter, SectionPage.CreateEntryLayout(EntryLayoutType.Endurance));

            // Discipline and bonus lists are positional pairs: GrandHuntmastery pairs with 3.
            // Adding a discipline without a matching bonus breaks that pairing.
            SectionPage.RandomNumberButton = new RandomNumberButton(new List<Disciplines>() { Disciplines.GrandHuntmastery}, new List<int>() { 3 });
            SectionPage.RandomNumberButton.Clicked += SectionPage.RandomClicked;
            SectionPage.RandomNumberButton.IsEnabled = false;
            SectionPage.RandomNumberButton.Text = "PICK A NUMBER";
            sectionArea.Children.Insert(++rowCounter, SectionPage.RandomNumberButton);
        }

        /// <summary>
        /// Hides the riddle text until a timed riddle button is pressed.
        /// </summary>
        public void ParseSection40(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //riddle
            var elements = enumerable.ToList();
            // Reads the second node's text before it is replaced. HtmlDecode turns entities such
            // as &amp; into plain characters. Fewer than two nodes makes this index throw
            // ArgumentOutOfRangeException.
            var text = System.Web.HttpUtility.HtmlDecode(elements[1].InnerText);
            // Removal and insertion at index 1 swap the riddle node for a placeholder, so the
            // parser renders the placeholder instead of the answerable text.
            elements.RemoveAt(1);
            elements.Insert(1, HtmlNode.CreateNode("(THE TEXT OF THE RIDDLE WILL APPEAR AFTER STARTING THE TIMER)"));
            // The working list is passed, not the original sequence, so the substitution takes
            // effect in what the parser renders.
            var rowCounter = SectionParser.CreateSpecialSection(elements, sectionArea, new List<bool> { true });

            // The decoded text is handed to the button, the only place it is kept after the node
            // was replaced.
            var riddleButton = new RiddleButton(text, true, 30, 23) { Text = "START THE TIMER" };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++rowCounter, riddleButton);
        }

        /// <summary>
        /// A riddle whose text stays visible, with an answer button and a hint.
        /// </summary>
        public void ParseSection174(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //riddle
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // ElementAt(1) enumerates the original sequence a second time after
            // CreateSpecialSection has already consumed it, so a lazily produced sequence is
            // evaluated again. It throws if fewer than two nodes exist.
            var riddleButton = new RiddleButton(System.Web.HttpUtility.HtmlDecode(enumerable.ElementAt(1).InnerText), 125)
                               {
                                   Text = "ANSWER THE RIDDLE",
                                   Hint = "The distance from Holmgard to Elzian is 2000 miles"
                               };
            
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++rowCounter, riddleButton);
        }

        /// <summary>
        /// A single disabled choice plus a payment of 3 gold crowns.
        /// </summary>
        public void ParseSection17(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //later gold
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // A negative amount deducts gold; the positive amounts elsewhere in this class add it.
            var changeGoldButton = new ChangeGoldButton(-3)
                                   {
                                       Text = "PAY 3 GOLD CROWNS"
                                   };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// A shop of four potions whose prices depend on the previous section.
        /// </summary>
        public void ParseSection7(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //buy items
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, true });

            // Each entry is a separate Item instance. The factory calls fix the price at 3, and
            // the two constructed items set Price = 3 explicitly.
            var items = new List<Item>
            {
                Item.CreateHealingPotion(3, "Potion of Laumspur", 4),
                Item.CreateCombatSkillPotion(3, "Potion of Alether"),
                new Item("Potion of Mustow", StorageType.Backpack) { Price = 3, Description = "Creates a foul choking gas when released into the air" },
                new Item("Potion of Sebaris", StorageType.Backpack) { Price = 3, Description = "Purifies contaminated water (one use only)" }
            };

            var text = "BUY ITEMS";

            // Arriving from section 79 lowers every item to 2. For example, all four items cost 3
            // normally and 2 with the discount, and the button label changes to match.
            if (SectionPage.PreviousSection == 79)
            {
                items.ForEach(it => it.Price = 2);
                text = "BUY ITEMS (WITH DISCOUNT)";
            }

            // The cast makes null type-check as List<int>, which picks that MarketButton overload
            // rather than another taking a reference type.
            var marketButton = new MarketButton(items, (List<int>)null) { Text = text };
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// Uses section 5's fight layout.
        /// </summary>
        public void ParseSection230(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection5(enumerable, sectionArea);
        }

        /// <summary>
        /// A single disabled choice and a fight against a fixed opponent.
        /// </summary>
        public void ParseSection5(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false});
            SectionPage.IsFightSection = true;

            // This overload takes two booleans and two more ints before CurrentSection, unlike the
            // shorter overload in ParseSection21; here all four extra values are false or zero.
            var fightButton = new FightButton("Dar-Isun", 39, 38, false, false, 0, 0, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++rowCounter, fightButton);
        }

        /// <summary>
        /// A fight that advances after a set number of rounds rather than on its outcome.
        /// </summary>
        public void ParseSection31(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            
                var rowCounter =
                    SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false});
                SectionPage.IsFightSection = true;

            // Built with the same overload as ParseSection5.
            var fightButton = new FightButton("Slave trader’s henchmen", 33, 36, false, false, 0, 0, SectionPage.CurrentSection);
            // Read by RoundsFight_Clicked; the round count must be set before the click occurs.
            fightButton.RoundsForNextSection = 4;
            // Uses RoundsFight_Clicked instead of Fight_Clicked so that round counting applies.
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;
            sectionArea.Children.Insert(++rowCounter, fightButton);
        }

        /// <summary>
        /// A shop with three potions at price 3; the choice stays enabled whether or not anything
        /// is bought.
        /// </summary>
        public void ParseSection324(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //buy items
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var items = new List<Item>
            {
                Item.CreateHealingPotion(3, "Potion of Laumspur", 4),
                Item.CreatePotionOfGallowbrush(3),
                Item.CreateCombatSkillPotion(3, "Potion of Alether"),
            };

            var marketButton = new MarketButton(items, (List<int>)null);
            marketButton.Text = "BUY ITEMS";
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// Offers three identical free Cowana; each factory call creates a separate instance, so
        /// each can be taken independently.
        /// </summary>
        public void ParseSection317(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //buy items
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var items = new List<Item>
            {
                Item.CreateHealingPotion(0, "Cowana", 4),
                Item.CreateHealingPotion(0, "Cowana", 4),
                Item.CreateHealingPotion(0, "Cowana", 4),
                
            };

            // Uses the single-argument MarketButton overload, and no Text is set, so the label is
            // whatever that constructor supplies.
            var marketButton = new MarketButton(items);
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// Deducts 7 gold crowns and then sells meals.
        /// </summary>
        public void ParseSection253(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //delete gold crowns
            var rowCounter =
               SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
               {
                   false
               });

            var changeGoldButton = new ChangeGoldButton(-7)
                                   {
                                       Text = "ERASE 7 GOLD CROWNS"
                                   };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);

            //meal
            var items = new List<Item>();

            // Builds 10 separate Meal instances at 2 each. Reusing one instance would put the same
            // object in the list 10 times.
            for (var i = 0; i < 10; i++)
            {
                items.Add(new Item("Meal", StorageType.Backpack) { Price = 2});
            }

            // The market row is inserted after the gold row, so gold comes first on screen.
            var marketButton = new MarketButton(items, (List<int>)null) { Text = "BUY ITEMS" };
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// Two free meals; the choice stays enabled.
        /// </summary>
        public void ParseSection242(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //buy items
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true});

            var items = new List<Item>
            {
                new Item("Meal", StorageType.Backpack) { Price = 0},
                new Item("Meal", StorageType.Backpack) { Price = 0},
            };

            var marketButton = new MarketButton(items);
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// Same free-meal layout as section 242.
        /// </summary>
        public void ParseSection249(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection242(enumerable, sectionArea);
        }

        /// <summary>
        /// Same free-meal layout as section 242.
        /// </summary>
        public void ParseSection330(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection242(enumerable, sectionArea);
        }

        /// <summary>
        /// Offers a dagger and 9 gold crowns as two independent buttons.
        /// </summary>
        public void ParseSection184(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //dagger and 9 GC
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true});

            // Created as Equip status with WeaponType Dagger so the added item is typed as a
            // weapon.
            var itemButton = new ItemButton(new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger })
                             {
                                 Text = "KEEP THE DAGGER"
                             };
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);

            // A positive amount, so pressing it adds 9 crowns.
            var goldButton = new ChangeGoldButton(9)
            {
                Text = "COLLECT 9 GOLD CROWNS"
            };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, goldButton);
        }

        /// <summary>
        /// A weapon shop with prices from 3 to 8.
        /// </summary>
        public void ParseSection151(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //shops
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var items = new List<Item>
            {
                new Item("Broadsword", StorageType.Weapon, ItemStatus.Equip) { Price = 8, WeaponType = WeaponType.Broadsword},
                new Item("Warhammer", StorageType.Weapon, ItemStatus.Equip){ Price = 7, WeaponType = WeaponType.Warhammer},
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip){ Price = 3, WeaponType = WeaponType.Dagger},
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip){ Price = 8, WeaponType = WeaponType.Axe},
                new Item("Short Sword", StorageType.Weapon, ItemStatus.Equip){ Price = 4, WeaponType = WeaponType.ShortSword},
            };

            // Unlike the other shops, this passes a two-element int list to MarketButton instead
            // of null.
            var marketButton = new MarketButton(items, new List<int>{50, 1});
            marketButton.Text = "BUY ITEMS";
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// A general goods shop where every item costs 1 and both choices stay enabled.
        /// </summary>
        public void ParseSection142(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //shops
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true , true});

            // Lyre and Ball of Chalk carry ItemStatus.Music, and 3 Arrows go to Special storage
            // rather than Backpack.
            var items = new List<Item>
            {
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { Price = 1, WeaponType = WeaponType.Dagger},
                new Item("Scented Oil", StorageType.Backpack) { Price = 1},
                new Item("3 Candles", StorageType.Backpack) { Price = 1},
                new Item("Copper Cup", StorageType.Backpack) { Price = 1},
                new Item("Rope", StorageType.Backpack) { Price = 1},
                new Item("Lantern", StorageType.Backpack) { Price = 1},
                new Item("Lyre", StorageType.Backpack, ItemStatus.Music) { Price = 1},
                new Item("Ball of Chalk", StorageType.Backpack, ItemStatus.Music) { Price = 1},
                new Item("3 Arrows", StorageType.Special) { Price = 1},
            };

            var marketButton = new MarketButton(items);
            marketButton.Text = "BUY ITEMS";
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// Three sell buttons, each enabled only when the named special item is held at build time.
        /// </summary>
        public void ParseSection134(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //dependancies
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // Each assignment replaces SectionPage.RemoveItemButton. After this method the
            // property refers only to the Kutyan Emerald button, while all three stay in the
            // layout with their handlers.
            SectionPage.RemoveItemButton = new RemoveItemButton("Siyen Crown", StorageType.Special)
                                           {
                                               SellPrice = 20,
                                               IsEnabled = _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Siyen Crown")
                                           };
            SectionPage.RemoveItemButton.Text = "SELL THE SIYEN CROWN (20 GOLD CROWNS)";
            SectionPage.RemoveItemButton.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, SectionPage.RemoveItemButton);

            SectionPage.RemoveItemButton = new RemoveItemButton("Iron Skull", StorageType.Special)
                                           {
                                               SellPrice = 10,
                                               IsEnabled = _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Iron Skull")
                                           };
            SectionPage.RemoveItemButton.Text = "SELL THE IRON SKULL (10 GOLD CROWNS)";
            SectionPage.RemoveItemButton.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, SectionPage.RemoveItemButton);

            SectionPage.RemoveItemButton = new RemoveItemButton("Kutyan Emerald", StorageType.Special)
                                           {
                                               SellPrice = 30,
                                               IsEnabled = _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Kutyan Emerald")
                                           };
            SectionPage.RemoveItemButton.Text = "SELL THE KUTYAN EMERALD (30 GOLD CROWNS)";
            SectionPage.RemoveItemButton.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, SectionPage.RemoveItemButton);
        }


        /// <summary>
        /// Same selling layout as section 134.
        /// </summary>
        public void ParseSection201(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection134(enumerable, sectionArea);
        }

        /// <summary>
        /// Same selling layout as section 134.
        /// </summary>
        public void ParseSection298(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection134(enumerable, sectionArea);
        }

        /// <summary>
        /// A free choice of two weapons and two meals, 20 gold crowns and 3 endurance, stacked in
        /// that order.
        /// </summary>
        public void ParseSection132(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //dependancies
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, });

            var items = new List<Item>
            {
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { Price = 0, WeaponType = WeaponType.Sword},
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip){ Price = 0, WeaponType = WeaponType.Dagger},
                new Item("Meal", StorageType.Backpack) { Price = 0},
                new Item("Meal", StorageType.Backpack) { Price = 0},
            };

            var marketButton = new MarketButton(items);
            marketButton.Text = "CHOOSE ITEMS";
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);

            // Inserted after the market row, so the rows appear as choose items, then gold, then
            // endurance.
            var goldButton = new ChangeGoldButton(20)
                             {
                                 Text = "ADD 20 GOLD CROWNS"
                             };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, goldButton);


            var changeEnduranceButton = new RestoreEnduranceButton(3)
            {
                Text = "RESTORE 3 ENDURANCE"
            };
            changeEnduranceButton.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++rowCounter, changeEnduranceButton);
        }

        /// <summary>
        /// A shop of five backpack items priced 2 or 3; the choice stays enabled.
        /// </summary>
        public void ParseSection62(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //dependancies
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var items = new List<Item>
            {
                new Item("Rope", StorageType.Backpack) { Price = 3},
                new Item("Blanket", StorageType.Backpack) { Price = 2},
                new Item("Hourglass", StorageType.Backpack) { Price = 3},
                new Item("Tinderbox", StorageType.Backpack) { Price = 2},
                new Item("Spyglass", StorageType.Backpack) { Price = 2},
            };

            var marketButton = new MarketButton(items);
            marketButton.Text = "PURCHASE ITEMS";
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++rowCounter, marketButton);
        }

        /// <summary>
        /// Restores 3 endurance and offers one meal, as two separate buttons.
        /// </summary>
        public void ParseSection347(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //restore endurance and meal
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var changeEnduranceButton = new RestoreEnduranceButton(3)
            {
                Text = "RESTORE 3 ENDURANCE"
            };
            changeEnduranceButton.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++rowCounter, changeEnduranceButton);

            var itemButton = new ItemButton(new Item("Meal", StorageType.Backpack))
                             {
                                 Text = "COLLECT ONE MEAL"
                             };
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// A number game with a GrandWeaponmastery bonus of 5.
        /// </summary>
        public void ParseSection345(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // The high pair is 0 and 0 while the low pair is 10 and -2. Disciplines and
            // DisciplineBonuses pair by position, as in ParseSection51.
            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   EndHighValue = 0,
                                   EndHighChange = 0,
                                   EndLowValue = 10,
                                   EndLowChange = -2,
                                   IsRandomEndurance = true,
                                   Disciplines = new List<Disciplines>(){Disciplines.GrandWeaponmastery}, 
                                   DisciplineBonuses = new List<int>(){5}
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// The first choice needs at least one of three named special items; the second is always
        /// open.
        /// </summary>
        public void ParseSection310(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //end
            var enabledStates = new List<bool>
                                {
                                    _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Iron Skull") || _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Siyen Crown") || _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Kutyan Emerald"),
                                    true
                                };
            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// Number game with the low pair 20 and -2 and no discipline bonus; ParseSection292 is
        /// identical.
        /// </summary>
        public void ParseSection308(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                EndHighValue = 0,
                EndHighChange = 0,
                EndLowValue = 20,
                EndLowChange = -2,
                IsRandomEndurance = true,
            };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// The two choices are exact opposites on holding Temujun’s Ring, so exactly one is enabled
        /// at build time.
        /// </summary>
        public void ParseSection302(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //end
            var enabledStates = new List<bool>
                                {
                                    _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Temujun’s Ring"),
                                    !_character.SpecialItemsObs.ToList().Exists(it => it.Name == "Temujun’s Ring"),
                                };
            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        public void ParseSection292(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                EndHighValue = 0,
                EndHighChange = 0,
                EndLowValue = 20,
                EndLowChange = -2,
                IsRandomEndurance = true,
            };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// A single disabled choice with a 3 crown payment.
        /// </summary>
        public void ParseSection291(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //delete gold crowns
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false
                });

            var changeGoldButton = new ChangeGoldButton(-3)
            {
                Text = "PAY 3 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// The first choice costs 2 gold crowns and is enabled only if the character can pay.
        /// </summary>
        public void ParseSection282(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //pay and choose options
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>()
                                                                        {
                                                                            false,
                                                                            true
                                                                        });
            // Only GoldCrowns is allowed as currency. The returned collection's Count decides the
            // enabled state.
            var currencies = CurrencyHelper.CanPayInCurrenciesString(_character, 2,
                new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns });

            var next = SectionPage.NextSectionButtons.ElementAt(0);
            // Overrides the false flag passed to CreateSpecialSection. For example, an empty
            // result leaves the first button disabled, and any entry enables it.
            next.IsEnabled = currencies.Count > 0;
            // The currencies and amount are stored on the button so that its own click can settle
            // the payment.
            next.CanPayInCurrencies = currencies;
            next.GoldToPay = 2;
        }

        /// <summary>
        /// Same as ParseSection282 with a price of 20.
        /// </summary>
        public void ParseSection152(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //pay and choose options
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>()
                                                                        {
                                                                            false,
                                                                            true
                                                                        });
            var currencies = CurrencyHelper.CanPayInCurrenciesString(_character, 20,
                new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns });

            var next = SectionPage.NextSectionButtons.ElementAt(0);
            next.IsEnabled = currencies.Count > 0;
            next.CanPayInCurrencies = currencies;
            next.GoldToPay = 20;
        }

        /// <summary>
        /// Number game that uses both pairs: high 25 with +2 and low 10 with -1.
        /// </summary>
        public void ParseSection283(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   EndHighValue = 25,
                                   EndHighChange = 2,
                                   EndLowValue = 10,
                                   EndLowChange = -1,
                                   IsRandomEndurance = true,
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Adds 7 gold crowns; the choice stays enabled.
        /// </summary>
        public void ParseSection272(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //add gold
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true ,});

            var goldButton = new ChangeGoldButton(7)
                             {
                                 Text = "ADD 7 GOLD CROWNS"
                             };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, goldButton);
        }

        /// <summary>
        /// Adds 20 gold crowns and possibly returns a bow.
        /// </summary>
        public void ParseSection268(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //add gold and later bow
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, });

            var goldButton = new ChangeGoldButton(20)
                             {
                                 Text = "ADD 20 GOLD CROWNS"
                             };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, goldButton);

            // Nullable check. In this class only ParseSection82 assigns the value, setting true
            // when a bow was held and false otherwise. Null (never set) or true offers the bow;
            // false skips it.
            if (_character.IsBowConfiscated == null || _character.IsBowConfiscated.Value)
            {
                //reclaim bow
                var itemButton = new ItemButton(new Item("Bow", StorageType.Weapon) { WeaponType = WeaponType.Bow })
                                 {
                                     Text = "TAKE YOUR BOW"
                                 };
                itemButton.Clicked += SectionPage.AddItem_Clicked;
                sectionArea.Children.Insert(++rowCounter, itemButton);
            }
        }

        /// <summary>
        /// Number game with both pairs set and a GrandHuntmastery bonus of 1, across three disabled
        /// choices.
        /// </summary>
        public void ParseSection260(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            var randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                EndHighValue = 20,
                EndHighChange = 1,
                EndLowValue = 15,
                EndLowChange = -1,
                IsRandomEndurance = true,
                Disciplines = new List<Disciplines>(){Disciplines.GrandHuntmastery}, 
                DisciplineBonuses = new List<int>(){1}
            };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Lose 3 endurance, with a Cowana deletion button that starts disabled.
        /// </summary>
        public void ParseSection243(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //meal or lose cowana
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false});

            var changeEnduranceButton = new LoseEnduranceButton(3)
            {
                Text = "LOSE 3 ENDURANCE"
            };
            changeEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++rowCounter, changeEnduranceButton);

            // Stored on the page and created disabled; this method never enables it.
            SectionPage.RemoveItemButton = new RemoveItemButton("Cowana", StorageType.Backpack) { IsEnabled = false };
            SectionPage.RemoveItemButton.Text = "DELETE THE COWANA";
            SectionPage.RemoveItemButton.Clicked += SectionPage.RemoveItemClicked;
            // Set so the page can tell that this section holds a removal button.
            SectionPage.IsRemoveItemSection = true;
            sectionArea.Children.Insert(++rowCounter, SectionPage.RemoveItemButton);
        }

        /// <summary>
        /// Removes the last backpack item and routes the second states of the two choices by
        /// discipline.
        /// </summary>
        public void ParseSection233(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //delete backpack
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                                                                            {
                                                                                false,
                                                                                false
                                                                            });

            var button = new ButtonWithPadding
                         {
                             Text = "REMOVE LAST ITEM FROM BACKPACK",
                         };
            button.Clicked += SectionPage.DeleteLastBackpackItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, button);

            // The two assignments are complements. With KaiAlchemy active only the first is true,
            // and without it only the second.
            SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState =
                _character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState =
                !_character.HasActiveDiscipline(Disciplines.KaiAlchemy);
        }

        /// <summary>
        /// Deducts 10 crowns and routes by Telegnosis in the same complementary way as
        /// ParseSection233.
        /// </summary>
        public void ParseSection232(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //delete gold crowns
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false,
                    false
                });

            var changeGoldButton = new ChangeGoldButton(-10)
            {
                Text = "DEDUCT 10 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);

            SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState =
                _character.HasActiveDiscipline(Disciplines.Telegnosis);
            SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState =
                !_character.HasActiveDiscipline(Disciplines.Telegnosis);
        }

        /// <summary>
        /// A single disabled choice with a 1 crown charge.
        /// </summary>
        public void ParseSection219(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //delete gold crowns
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false
                });

            var changeGoldButton = new ChangeGoldButton(-1)
            {
                Text = "ERASE 1 GOLD CROWN"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// Deducts 2 crowns, then offers a random-number button that starts disabled.
        /// </summary>
        public void ParseSection216(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //Deduct Gold crowns and random later
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false,
                    false
                });

            var changeGoldButton = new ChangeGoldButton(-2)
            {
                Text = "ERASE 2 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);

            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   IsEnabled = false
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            // Stored on the page so later page logic can reach the same instance; it replaces any
            // previous button.
            SectionPage.RandomNumberButton = randomButton;
            // Flags the page as a random section.
            SectionPage.IsRandomSection = true;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Adds the Kutyan Emerald, one of the three names checked in ParseSection54,
        /// ParseSection134 and ParseSection310.
        /// </summary>
        public void ParseSection215(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //add special
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    true
                });

            var itemButton = new ItemButton(new Item("Kutyan Emerald", StorageType.Special))
                             {
                                 Text = "RECORD THE KUTYAN EMERALD"
                             };
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// Adds 7 crowns; the choice stays enabled, so collecting is optional.
        /// </summary>
        public void ParseSection214(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //gold crowns choice
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    true
                });

            var changeGoldButton = new ChangeGoldButton(7)
            {
                Text = "COLLECT 7 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// Number game with an Assimilance bonus of 3; the same configuration as ParseSection126.
        /// </summary>
        public void ParseSection212(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game 
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   EndHighValue = 0,
                                   EndHighChange = 0,
                                   EndLowValue = 20,
                                   EndLowChange = -2,
                                   IsRandomEndurance = true,
                                   Disciplines = new List<Disciplines>(){Disciplines.Assimilance},
                                   DisciplineBonuses = new List<int>(){3}
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Fight against Svolta with extra values 2 and 1.
        /// </summary>
        public void ParseSection192(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //Fight
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false});
            SectionPage.IsFightSection = true;
            
            // The same opponent as ParseSection44 but with different fifth and sixth arguments, so
            // the two fights are not interchangeable.
            var fightButton = new FightButton("Svolta", 37, 36, false, false, 2, 1, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++rowCounter, fightButton);
        }

        /// <summary>
        /// Same fight layout as section 192.
        /// </summary>
        public void ParseSection257(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
          //combat, win or lose
            ParseSection192(enumerable, sectionArea);
        }

        /// <summary>
        /// Same fight layout as section 192.
        /// </summary>
        public void ParseSection261(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
         //combat, win or lose
            ParseSection192(enumerable, sectionArea);
        }

        /// <summary>
        /// A single disabled choice with a 3 crown deduction.
        /// </summary>
        public void ParseSection183(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //gold deduction
            var rowCounter =
               SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
               {
                   false
               });

            var changeGoldButton = new ChangeGoldButton(-3)
            {
                Text = "DEDUCT 3 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// A fight against Otokh; the first boolean is true here, unlike in ParseSection5.
        /// </summary>
        public void ParseSection162(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //Fight and delete all gold
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false});
            SectionPage.IsFightSection = true;

            // The extra values are -3 and 100.
            var fightButton = new FightButton("Otokh", 40, 40, true, false, -3, 100, SectionPage.CurrentSection);
            
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++rowCounter, fightButton);
        }

        /// <summary>
        /// The second choice needs at least 2 crowns. For example, 1 crown gives {true, false}.
        /// </summary>
        public void ParseSection161(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //shops
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                                                                        {
                                                                            true, _character.GoldCrowns >= 2
                                                                        });
        }

        /// <summary>
        /// Number game where only the high pair is set: 20 with +2.
        /// </summary>
        public void ParseSection157(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   EndHighValue = 20,
                                   EndHighChange = 2,
                                   EndLowValue = 0,
                                   EndLowChange = 0,
                                   IsRandomEndurance = true,
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Two disabled choices and an offer of 2 crowns.
        /// </summary>
        public void ParseSection149(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //gold choice
            var rowCounter =
               SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
               {
                   false,
                   false
               });

            var changeGoldButton = new ChangeGoldButton(+2)
            {
                Text = "COLLECT 2 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// Same shape as ParseSection216 with a 4 crown deduction.
        /// </summary>
        public void ParseSection138(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //Deduct Gold crowns and random later
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false,
                    false
                });

            var changeGoldButton = new ChangeGoldButton(-4)
            {
                Text = "ERASE 4 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);

            var randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                IsEnabled = false
            };
            randomButton.Clicked += SectionPage.RandomClicked;
            SectionPage.RandomNumberButton = randomButton;
            SectionPage.IsRandomSection = true;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Number game with a GrandWeaponmastery bonus of 3 and the low pair 15 and -1.
        /// </summary>
        public void ParseSection136(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game 
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   EndHighValue = 0,
                                   EndHighChange = 0,
                                   EndLowValue = 15,
                                   EndLowChange = -1,
                                   IsRandomEndurance = true,
                                   Disciplines = new List<Disciplines>(){Disciplines.GrandWeaponmastery},
                                   DisciplineBonuses = new List<int>(){3}
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        public void ParseSection127(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //Deduct Gold crowns
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false,
                });

            var changeGoldButton = new ChangeGoldButton(-2)
            {
                Text = "ERASE 2 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// Same configuration as ParseSection212 with three disabled choices.
        /// </summary>
        public void ParseSection126(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game 
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   EndHighValue = 0,
                                   EndHighChange = 0,
                                   EndLowValue = 20,
                                   EndLowChange = -2,
                                   IsRandomEndurance = true,
                                   Disciplines = new List<Disciplines>(){Disciplines.Assimilance},
                                   DisciplineBonuses = new List<int>(){3}
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Adds the Siyen Crown to special items.
        /// </summary>
        public void ParseSection117(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //add special
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    true
                });

            var itemButton = new ItemButton(new Item("Siyen Crown", StorageType.Special))
            {
                Text = "RECORD THE SIYEN CROWN"
            };
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// Adds the Iron Skull. ParseSection103 filters it out of offerings, and ParseSection89
        /// routes on it.
        /// </summary>
        public void ParseSection108(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //add special
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    true
                });

            var itemButton = new ItemButton(new Item("Iron Skull", StorageType.Special))
            {
                Text = "RECORD THE IRON SKULL"
            };
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// Adds Temujun’s Ring. The name, including its curly apostrophe, must match
        /// ParseSection302's check exactly.
        /// </summary>
        public void ParseSection102(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //add special
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false,
                    false
                });

            var itemButton = new ItemButton(new Item("Temujun’s Ring", StorageType.Special))
            {
                Text = "RECORD TEMUJUN’S RING"
            };
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// Number game with both pairs at magnitude 2 and a GrandHuntmastery bonus of 2.
        /// </summary>
        public void ParseSection98(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game 
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var randomButton = new RandomNumberButton()
                               {
                                   Text = "PICK A NUMBER",
                                   EndHighValue = 20,
                                   EndHighChange = 2,
                                   EndLowValue = 10,
                                   EndLowChange = -2,
                                   IsRandomEndurance = true,
                                   Disciplines = new List<Disciplines>(){Disciplines.GrandHuntmastery},
                                   DisciplineBonuses = new List<int>(){2}
                               };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// The first choice requires 3 crowns; the second is always open.
        /// </summary>
        public void ParseSection96(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var enabledStates =
                new List<bool> { _character.GoldCrowns >= 3, true };
            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// The first choice requires 6 crowns. For example, 5 crowns give {false, true}.
        /// </summary>
        public void ParseSection172(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
                var enabledStates =
                    new List<bool> { _character.GoldCrowns >= 6, true };
                SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// The first choice requires at least 1 crown.
        /// </summary>
        public void ParseSection95(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
                var enabledStates =
                    new List<bool> { _character.GoldCrowns >= 1, true };
                SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// Same gold check as section 95.
        /// </summary>
        public void ParseSection333(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection95(enumerable, sectionArea);
        }

        /// <summary>
        /// Fight with a seven-argument FightButton overload and a single disabled choice.
        /// </summary>
        public void ParseSection94(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() {false});
            SectionPage.IsFightSection = true;
            var fightButton = new FightButton("Deathstalker (stunned)", 38, 38, true, false,1, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++rowCounter, fightButton);
        }

        public void ParseSection91(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            //number game 
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                EndHighValue = 20,
                EndHighChange = 2,
                EndLowValue = 8,
                EndLowChange = -2,
                IsRandomEndurance = true,
            };

            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++rowCounter, randomButton);
        }

        /// <summary>
        /// Complementary flags on holding the Iron Skull, so exactly one choice is open.
        /// </summary>
        public void ParseSection89(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var enabledStates =
                new List<bool>
                {
                    _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Iron Skull"),
                    !_character.SpecialItemsObs.ToList().Exists(it => it.Name == "Iron Skull")
                };

            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }
        /// <summary>
        /// Takes away a bow if one is held and records that fact on the character.
        /// </summary>
        public void ParseSection82(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            RemoveItemButton button = null;
            var enabledStates = new List<bool>();
            // Searches all items through IsBow, not just the weapon collection.
            if (_character.Items.Exists(it => it.IsBow()))
            {
                // With a bow, the choice stays disabled until the bow is deleted via the button
                // built here.
                enabledStates.Add(false);

                button = new RemoveItemButton("Bow", StorageType.Weapon);
                button.Text = "DELETE BOW";
                button.Clicked += SectionPage.RemoveItemClicked;
                // Set during parsing, before any click. ParseSection268 later reads it to decide
                // whether to return the bow.
                _character.IsBowConfiscated = true;
            }
            else
            {
                // Recorded as false when no bow exists, so ParseSection268 offers nothing back.
                _character.IsBowConfiscated = false;
                enabledStates.Add(true);
            }
            // The flags are built before parsing, so the button has to wait for this row index
            // before it can be inserted.
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
            if (button != null)
            {
                sectionArea.Children.Insert(++rowCounter, button);
            }
        }

        /// <summary>
        /// Complementary flags on a backpack item named exactly "Cowana".
        /// </summary>
        public void ParseSection80(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var enabledStates =
                new List<bool>
                {
                    _character.BackpackObs.ToList().Exists(it => it.Name == "Cowana"),
                    !_character.BackpackObs.ToList().Exists(it => it.Name == "Cowana")
                };

            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// Complementary flags split at 7 crowns. For example, 7 gives {true, false} and 6 gives
        /// {false, true}.
        /// </summary>
        public void ParseSection77(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var enabledStates =
                new List<bool>
                {
                    _character.GoldCrowns >= 7,
                    _character.GoldCrowns < 7
                };

            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// A single disabled choice with a 1 crown payment.
        /// </summary>
        public void ParseSection69(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false
                });

            //only 1 gc here
            var changeGoldButton = new ChangeGoldButton(-1)
            {
                Text = "PAY 1 GOLD CROWN"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
        }

        /// <summary>
        /// Same deletion button as ParseSection318.
        /// </summary>
        public void ParseSection56(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false
                });

            var button = new ButtonWithPadding
            {
                Text = "DELETE FIRST BACKPACK ITEM",
            };
            button.Clicked += SectionPage.DeleteFirstBackpackItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, button);
        }

        /// <summary>
        /// Three independent flags, one per named special item; any combination can be open,
        /// including none.
        /// </summary>
        public void ParseSection54(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var enabledStates =
                new List<bool>
                {
                    _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Iron Skull"),
                    _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Siyen Crown"),
                    _character.SpecialItemsObs.ToList().Exists(it => it.Name == "Kutyan Emerald")
                };

            SectionParser.CreateSpecialSection(enumerable, sectionArea, enabledStates);
        }

        /// <summary>
        /// The Svolta fight with -3 and 2, differing from ParseSection192.
        /// </summary>
        public void ParseSection44(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { false, });
            SectionPage.IsFightSection = true;
            var fightButton = new FightButton("Svolta", 37, 36, false, false, -3, 2, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++rowCounter, fightButton);
        }

        /// <summary>
        /// Adds a button whose handler deletes weapons; the page handler decides which ones count.
        /// </summary>
        public void ParseSection33(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            var button = new ButtonWithPadding
                              {
                                  Text = "DELETE NORMAL WEAPONS"
                              };
            button.Clicked += SectionPage.DeleteWeapons_Clicked;
            sectionArea.Children.Insert(++rowCounter, button);
        }

        /// <summary>
        /// Adds 1 crown and offers deletion of the first backpack item.
        /// </summary>
        public void ParseSection30(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                                                                            {
                                                                                false
                                                                            });

            var changeGoldButton = new ChangeGoldButton(+1)
                                   {
                                       Text = "COLLECT 1 GOLD CROWN"
                                   };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);

            //save whether section asks for item delete
            SectionPage.IsDeleteBackpackItemSection = true;

            // Inserted after the gold button, so gold appears first.
            var button = new ButtonWithPadding
            {
                Text = "DELETE FIRST BACKPACK ITEM",
            };
            button.Clicked += SectionPage.DeleteFirstBackpackItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, button);
        }

        /// <summary>
        /// The page flags are set before parsing, unlike most methods here.
        /// </summary>
        public void ParseSection23(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            SectionPage.IsGoldSection = true;
            SectionPage.IsMealSection = true;
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false
                });

            var changeGoldButton = new ChangeGoldButton(+10)
            {
                Text = "COLLECT 10 GOLD CROWNS"
            };
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;

            var button = new ButtonWithPadding
                         {
                             Text = "EAT A MEAL"
                         };
            button.Clicked += SectionPage.MealClicked;
            
            // Both buttons are created first and inserted here in order: gold, then meal.
            sectionArea.Children.Insert(++rowCounter, changeGoldButton);
            sectionArea.Children.Insert(++rowCounter, button);
        }

        /// <summary>
        /// Records the Moonstone as a special item.
        /// </summary>
        public void ParseSection1(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
                {
                    false
                });

            // CanBeDropped is false, and ParseSection103 and ParseSection155 also exclude it by
            // name from their lists.
            var itemButton =
                new ItemButton(new Item("Moonstone", StorageType.Special) { CanBeDropped = false })
                {
                    Text = "RECORD THE MOONSTONE"
                };
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++rowCounter, itemButton);
        }

        /// <summary>
        /// Two disabled choices with a 10 crown payment restricted to gold crowns.
        /// </summary>
        public void ParseSection328(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var rowCounter =
               SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>
               {
                   false,
                   false
               });

            // Set after parsing, unlike ParseSection23, so the flag is not yet set while
            // CreateSpecialSection runs.
            SectionPage.IsGoldSection = true;
            // The currency list limits how the 10 is paid, the same restriction used with
            // CurrencyHelper in ParseSection282.
            var goldButton = new ChangeGoldButton(-10, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns })
            {
                Text = "PAY 10 GOLD CROWNS"
            };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++rowCounter, goldButton);
        }
        #endregion

    }
}
