/*
 * Builds the interactive controls for chosen story sections. Each ParseSectionN method has
 * SectionParser.CreateSpecialSection render the HTML article nodes into the StackLayout, passing a
 * list of boolean flags that several methods derive from the character's items, disciplines, money
 * or section history, and keeps the int it returns as a layout position. Extra buttons are then
 * created, their Clicked events wired to SectionPage handlers, and each inserted at ++htmlNr so
 * they follow that position in creation order. Some methods also raise flags on SectionPage or
 * change its first two NextSectionButtons, and several forward to another section's method.
 */
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.UIL.Pages;
using Xamarin.Forms;
using HttpUtility = System.Web.HttpUtility;

namespace LoneWolf.Droid.BL.SpecialSections
{
    /// <summary>
    /// Parse methods that consult the character read it through SectionPage when they run. Figures
    /// fixed into buttons, such as the endurance to restore or which sell buttons are enabled,
    /// therefore reflect the character as the section is built, not as a button is clicked.
    /// </summary>
    public class SpecialSectionsBook2 : ISpecialSections
    {
        /// <summary>
        /// Supplies the character, every Clicked handler wired below, the section's
        /// NextSectionButtons and the flags (IsFightSection, IsGoldSection and others) that these
        /// methods set.
        /// </summary>
        public SectionPage SectionPage { get; set; }
        /// <summary>
        /// Only CreateSpecialSection is called on it. Its return value is the layout index after
        /// which each method inserts its own buttons.
        /// </summary>
        public SectionParser SectionParser { get; set; }

        /// <summary>
        /// Set once in the constructor. Each FightType maps to a set of integers.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// Expression-bodied, so each read allocates a new 10 by 10 array. A caller that writes
        /// into the result changes only its own copy, and each read inside a loop pays for a fresh
        /// allocation.
        /// </summary>
        public static int[,] RandomNumberTable => new int[,]
        {
            {9, 5, 0, 1, 6, 2, 3, 7, 8, 1},
            {0, 3, 0, 1, 7, 4, 8, 1, 6, 5},
            {7, 8, 2, 0, 5, 9, 4, 6, 1, 4},
            {6, 1, 7, 6, 1, 5, 8, 0, 5, 3},
            {4, 7, 9, 4, 2, 6, 0, 3, 9, 3},
            {6, 4, 4, 7, 8, 0, 7, 5, 0, 2},
            {9, 3, 6, 0, 5, 8, 2, 4, 9, 2},
            {7, 4, 2, 7, 8, 5, 9, 1, 6, 5},
            {5, 2, 4, 8, 2, 5, 4, 6, 1, 8},
            {8, 7, 2, 6, 6, 5, 1, 8, 5, 0}
        };

        /// <summary>
        /// Neither argument is checked for null. A null page or parser only surfaces when a parse
        /// method dereferences it.
        /// </summary>
        public SpecialSectionsBook2(SectionPage sectionPage, SectionParser sectionParser)
        {
            this.SectionPage = sectionPage;
            this.SectionParser = sectionParser;

            // Built here, before any parse method can run, so the table exists for the object's
            // whole life.
            this.KaiWeaponBonuses = this.GetKaiWeaponBonuses();
        }

        /// <summary>
        /// Returns a new dictionary on every call. Dictionary.Add throws ArgumentException if the
        /// same FightType is added twice, so a duplicated key line would fail construction. Only
        /// five FightType values get a key: reading any other through the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            Dictionary<FightType, HashSet<int>> result = new Dictionary<FightType, HashSet<int>>();

            // HashSet gives constant-time Contains checks. A value repeated inside one initializer
            // is silently kept once.
            result.Add(FightType.GrandHunt, new HashSet<int> { 67, 166, 340, 110, 89, 11, 96, 131, 154, 176, 208, 270 });
            result.Add(FightType.NightOfTheTrapdoor, new HashSet<int> { 86, 269, 19, 74, 122, 169, 224, 105, 233 });
            result.Add(FightType.ClaimturfPandemonium, new HashSet<int> { 67, 166 });
            // Default holds the same two values as ClaimturfPandemonium, but each set is its own
            // instance, so changing one at runtime leaves the other alone.
            result.Add(FightType.Default, new HashSet<int> { 67, 166 });
            result.Add(FightType.DarkPoolDisaster, new HashSet<int> { 19, 74, 122, 169, 224, 11, 96, 131, 154, 176, 208, 270 });

            return result;
        }

        #region Parse book actions

        /// <summary>
        /// Adds the Moonstone record button only when the character does not already hold a
        /// Moonstone, and picks the flag pair to match.
        /// </summary>
        public void ParseSection1(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // SpecialItemsObs is copied into a List only to use List.Exists. The name comparison
            // is exact and case-sensitive.
            if (this.SectionPage.Character.SpecialItemsObs.ToList().Exists(item => item.Name == "Moonstone"))
            {
                // With the Moonstone already owned, both flags are true and no record button is
                // added, so a repeat visit offers nothing to record.
                this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true, true });
            }
            else
            {
                // The returned index is kept only in this branch, because the other branch inserts
                // nothing.
                int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });
                ItemButton itemButton = new ItemButton(new Item("Moonstone", StorageType.Special)
                {
                    CanBeDropped = false
                });
                itemButton.Text = "RECORD THE MOONSTONE";
                itemButton.Clicked += this.SectionPage.AddItem_Clicked;
                // Pre-increment places the button just after the index CreateSpecialSection
                // returned. For example, a return of 4 puts the button at index 5, and a second
                // insert would go to 6. Every later method uses the same pattern to keep buttons
                // in creation order.
                sectionArea.Children.Insert(++htmlNr, itemButton);
            }
        }

        /// <summary>
        /// Poses a riddle whose question text comes from the article itself rather than from a
        /// literal.
        /// </summary>
        public void ParseSection2(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });
            // ElementAt(3) is zero-based, so it takes the fourth node, and throws
            // ArgumentOutOfRangeException when the article has fewer than four nodes. HtmlDecode
            // turns HTML entities back into characters before the text reaches the button.
            RiddleButton riddleButton = new RiddleButton(HttpUtility.HtmlDecode(article.ElementAt(3).InnerText), 80);
            riddleButton.Hint = "The answer is 80";
            riddleButton.Text = "ANSWER THE QUESTION";
            riddleButton.Clicked += this.SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++htmlNr, riddleButton);
        }

        /// <summary>
        /// Offers a weapons market and two fixed money gains, inserted in that order below the
        /// text.
        /// </summary>
        public void ParseSection7(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            // Six Dagger and two Sword entries are separate Item instances, one per piece on
            // offer. All are created with ItemStatus.Equip and a matching WeaponType.
            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword },
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword }
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);

            // Uses the one-argument constructor, while the Nobles button below passes its currency
            // list explicitly.
            ChangeGoldButton goldCrownsGoldButton = new ChangeGoldButton(3);
            goldCrownsGoldButton.Text = "ADD 3 GOLD CROWNS";
            goldCrownsGoldButton.Clicked += this.SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++htmlNr, goldCrownsGoldButton);

            ChangeGoldButton nobleGoldButton = new ChangeGoldButton(6, new List<CurrencyTypes> { CurrencyTypes.Nobles });
            nobleGoldButton.Text = "ADD 6 NOBLES";
            nobleGoldButton.Clicked += this.SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++htmlNr, nobleGoldButton);
        }

        /// <summary>
        /// Adds a single button bound to RandomCoinsWin. The roll and any payout are left entirely
        /// to that page handler.
        /// </summary>
        public void ParseSection8(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });

            ButtonWithPadding buttonWithPadding = new ButtonWithPadding { Text = "PICK A NUMBER" };
            buttonWithPadding.Clicked += this.SectionPage.RandomCoinsWin;
            sectionArea.Children.Insert(++htmlNr, buttonWithPadding);
        }

        /// <summary>
        /// Section 176 forwards here unchanged, so edits apply to both sections.
        /// </summary>
        public void ParseSection11(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            // The page is marked as a fight section before the fight button is created. Sections
            // 96 and 106 repeat this step.
            this.SectionPage.IsFightSection = true;

            FightButton fightButton = new FightButton("Zhürc", 51, 39, false, false, 1, this.SectionPage.CurrentSection);
            fightButton.Clicked += this.SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++htmlNr, fightButton);
        }

        /// <summary>
        /// Sections 37 and 128 forward here, so the two numbers and the text apply to all three
        /// sections.
        /// </summary>
        public void ParseSection12(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            // IsLoseEnduranceSection is raised before the button is built, as in sections 202 and
            // 311.
            this.SectionPage.IsLoseEnduranceSection = true;

            OddEvenEnduranceLossButton oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(3, 5);
            oddEvenEnduranceLossButton.Text = "PICK A NUMBER";
            oddEvenEnduranceLossButton.Clicked += this.SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++htmlNr, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// Removes every Meal from the backpack as soon as the section is parsed, without waiting
        /// for a click, then offers a 1-point endurance loss.
        /// </summary>
        public void ParseSection13(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            // The Where query is materialized with ToList before RemoveItemRange runs, so nothing
            // enumerates BackpackObs while it is being changed. With no Meal items, an empty list
            // is passed.
            this.SectionPage.Character.RemoveItemRange(this.SectionPage.Character.BackpackObs
            .Where(it => it.Name == "Meal").ToList());
            // The disabled button serves only as a status label. It appears even when there were
            // no meals to remove.
            sectionArea.Children.Insert(++htmlNr, new ButtonWithPadding { Text = "ALL MEALS ERASED", IsEnabled = false });

            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(1) { Text = "LOSE 1 ENDURANCE" };
            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++htmlNr, loseEnduranceButton);
        }

        /// <summary>
        /// Offers to bring endurance back up to its base value, using the difference worked out at
        /// parse time.
        /// </summary>
        public void ParseSection15(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            // The amount is EnduranceBaseCurrent minus EnduranceCurrent at this moment. For
            // example, base 25 and current 18 give 7, and a character already at base gives 0. The
            // figure is fixed on the button and is not recomputed when it is clicked.
            RestoreEnduranceButton restoreEnduranceButton =
                new RestoreEnduranceButton(this.SectionPage.Character.EnduranceBaseCurrent - this.SectionPage.Character.EnduranceCurrent)
                {
                    Text = "RESTORE ENDURANCE TO ITS ORIGINAL SCORE"
                };
            restoreEnduranceButton.Clicked += this.SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++htmlNr, restoreEnduranceButton);
        }

        /// <summary>
        /// Inserts a 10-coin deduction followed by the Nhang Doll record button. Section 99 builds
        /// the same pair with a 7-coin deduction.
        /// </summary>
        public void ParseSection21(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            // A negative amount goes to the same ChangeGold_Clicked handler that the positive
            // gains elsewhere use.
            ChangeGoldButton changeGoldButton = new ChangeGoldButton(-10);
            changeGoldButton.Text = "SUBTRACT 10 GOLD CROWNS";
            changeGoldButton.Clicked += this.SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++htmlNr, changeGoldButton);

            ItemButton itemButton = new ItemButton(new Item("Nhang Doll", StorageType.Backpack));
            itemButton.Text = "RECORD THE NHANG DOLL";
            itemButton.Clicked += this.SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemButton);
        }

        /// <summary>
        /// Reuses section 12's endurance-loss setup without change.
        /// </summary>
        public void ParseSection37(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection12(article, sectionArea);
        }

        /// <summary>
        /// Records the Iron Key and offers to bring back items confiscated earlier, in that order.
        /// </summary>
        public void ParseSection45(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            // Size is set to 0 on this item. Other recorded items keep whatever Size the Item
            // constructor gives.
            ItemButton itemButton = new ItemButton(new Item("Iron Key", StorageType.Special)
            {
                Size = 0
            });
            itemButton.Text = "RECORD THE IRON KEY";
            itemButton.Clicked += this.SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemButton);

            // Same retrieve button that section 81 builds, placed here after the key button.
            ButtonWithPadding buttonWithPadding = new ButtonWithPadding { Text = "RETRIEVE CONFISCATED ITEMS" };
            buttonWithPadding.Clicked += this.SectionPage.RetrieveConfiscatedItems_Clicked;
            sectionArea.Children.Insert(++htmlNr, buttonWithPadding);
        }

        /// <summary>
        /// Section 148 forwards here. Section 210 repeats these steps with a 2-point loss.
        /// </summary>
        public void ParseSection52(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsLoseEnduranceSection = true;

            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3) { Text = "LOSE 3 ENDURANCE" };
            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++htmlNr, loseEnduranceButton);

            // Raised after the endurance button is inserted and before the confiscate button is
            // created. The confiscation list names only Backpack and Weapon storage, so Special
            // items are not included.
            this.SectionPage.IsConfiscateItemsSection = true;

            var confiscateItemsButton = new ConfiscateItemsButton(new List<StorageType> { StorageType.Backpack, StorageType.Weapon });
            confiscateItemsButton.Text = "CONFISCATE ITEMS";
            confiscateItemsButton.Clicked += this.SectionPage.ConfiscateItems_Clicked;
            sectionArea.Children.Insert(++htmlNr, confiscateItemsButton);
        }

        /// <summary>
        /// Always offers removal of the first backpack item, and adds a weapon choice only when the
        /// character carries a weapon.
        /// </summary>
        public void ParseSection54(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // Read before CreateSpecialSection so the decision reflects the weapons held on entry.
            // Count > 0 means at least one.
            bool weaponSection = this.SectionPage.Character.WeaponsObs.ToList().Count > 0;
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsDeleteBackpackItemSection = true;
            ButtonWithPadding buttonWithPadding = new ButtonWithPadding { Text = "REMOVE FIRST BACKPACK ITEM" };
            buttonWithPadding.Clicked += this.SectionPage.DeleteFirstBackpackItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, buttonWithPadding);

            // With no weapons, neither the button nor IsWeaponRemovalSection is set, and only the
            // backpack removal remains.
            if (weaponSection)
            {
                this.SectionPage.IsWeaponRemovalSection = true;
                ButtonWithPadding weaponRemovalButton = new ButtonWithPadding();
                weaponRemovalButton.Text = "CHOOSE 1 WEAPON";
                weaponRemovalButton.Clicked += this.SectionPage.RemoveWeapon_Clicked;
                sectionArea.Children.Insert(++htmlNr, weaponRemovalButton);
            }
        }

        /// <summary>
        /// Adds a random-number button configured with a discipline bonus, an item bonus and
        /// endurance thresholds.
        /// </summary>
        public void ParseSection55(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });

            // GrandHuntmastery is paired with 3 in the two single-entry lists, and the Rope item
            // with 2. Section 227 uses the same discipline with 2 and no item bonus, and section
            // 248 sets only the low-end values.
            RandomNumberButton randomNumberButton =
                new RandomNumberButton
                {
                    Text = "PICK A NUMBER",
                    Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery },
                    DisciplineBonuses = new List<int> { 3 },
                    ItemBonuses = new Dictionary<string, int>
                    {
                        { "Rope", 2 }
                    },
                    EndHighValue = 0,
                    EndHighChange = 0,
                    EndLowValue = 10,
                    EndLowChange = -1,
                    IsRandomEndurance = true
                };
            randomNumberButton.Clicked += this.SectionPage.RandomClicked;
            sectionArea.Children.Insert(++htmlNr, randomNumberButton);
        }

        /// <summary>
        /// A fixed-price market of six backpack items.
        /// </summary>
        public void ParseSection57(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            var noblesMarketButton = new MarketButton(new List<Item>
            {
                new Item("Hammer", StorageType.Backpack) { Price = 1 },
                new Item("Rope", StorageType.Backpack) { Price = 2 },
                new Item("Silver Mirror", StorageType.Backpack) { Price = 2 },
                new Item("Blanket", StorageType.Backpack) { Price = 1 },
                new Item("Steel Flask", StorageType.Backpack) { Price = 1 },
                new Item("Pewter Goblet", StorageType.Backpack) { Price = 1 }
            });
            noblesMarketButton.Text = "BUY ITEMS";
            // Restricts this market to Nobles, unlike sections 61, 98 and 156, which also accept
            // GoldCrowns.
            noblesMarketButton.UsableCurrencies = new List<CurrencyTypes> { CurrencyTypes.Nobles };
            noblesMarketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, noblesMarketButton);
        }

        /// <summary>
        /// Offers one Laumspur and one Alether potion from the Item factory helpers, payable in
        /// Nobles or GoldCrowns.
        /// </summary>
        public void ParseSection61(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            var multiCurrencyMarket = new MarketButton(new List<Item>
            {
                Item.CreateHealingPotion(3, "Potion of Laumspur", 4),
                Item.CreateCombatSkillPotion(3, "Potion of Alether"),
            })
            {
                Text = "BUY ITEMS",
                UsableCurrencies = new List<CurrencyTypes> { CurrencyTypes.Nobles, CurrencyTypes.GoldCrowns }
            };
            multiCurrencyMarket.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, multiCurrencyMarket);
        }
        /// <summary>
        /// Gates the first route on a 2-coin payment and enables the second route only when that
        /// payment is impossible. Section 211 repeats this logic.
        /// </summary>
        public void ParseSection66(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // The returned index is ignored because no button is inserted into the layout. Only
            // the existing next-section buttons change.
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });

            // Returns the names of the listed currencies the character can pay 2 with. An empty
            // list means neither GoldCrowns nor Nobles qualifies.
            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 2, new List<CurrencyTypes>
            {
                CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles
            });
            // ElementAt(0) and ElementAt(1) throw ArgumentOutOfRangeException if the page holds
            // fewer than two next-section buttons at this point.
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = currencies.Count > 0;
            // The qualifying currency names and the cost are stored on the button together with
            // its enabled state.
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 2;

            NextSectionButton nextSectionButtonLose = this.SectionPage.NextSectionButtons.ElementAt(1);
            // The negation keeps the two routes mutually exclusive: exactly one of the two buttons
            // is enabled whatever the character holds.
            nextSectionButtonLose.IsEnabled = !nextSectionButton.IsEnabled;
        }

        /// <summary>
        /// Gates only the first next-section button on a 5-coin payment, leaving the second one as
        /// CreateSpecialSection set it. Sections 83, 114, 138 and 300 follow the same pattern with
        /// 3, 4, 2 and 6.
        /// </summary>
        public void ParseSection71(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, true });

            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 5,
                new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles });
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            // An empty currency list disables the button. A non-empty one enables it.
            nextSectionButton.IsEnabled = currencies.Count > 0;
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 5;
        }

        /// <summary>
        /// Chooses between two flag pairs depending on whether section 1 appears in the character's
        /// history. Section 170 forwards here.
        /// </summary>
        public void ParseSection78(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // Each history entry is split on '-' and only its first part is compared. For example,
            // "1-x" matches and "12-x" does not, because its first part is "12". An entry with no
            // '-' splits to itself, so a plain "1" matches too. FirstOrDefault compared with null
            // behaves like Any here.
            bool has1Been =
                this.SectionPage.Character.SectionHistory.FirstOrDefault(his => his.Split('-')[0] == "1") != null;
            // The two flags are always opposite, so exactly one of them is true.
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { has1Been, !has1Been });
        }

        /// <summary>
        /// Sections 187, 234 and 302 forward here, so a change affects all four sections.
        /// </summary>
        public void ParseSection81(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            var buttonWithPadding = new ButtonWithPadding { Text = "RETRIEVE CONFISCATED ITEMS" };
            buttonWithPadding.Clicked += this.SectionPage.RetrieveConfiscatedItems_Clicked;
            sectionArea.Children.Insert(++htmlNr, buttonWithPadding);
        }

        /// <summary>
        /// Section 97 forwards here with the same 3-coin cost.
        /// </summary>
        public void ParseSection83(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, true });

            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 3,
                new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles });
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = currencies.Count > 0;
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 3;
        }

        /// <summary>
        /// Records the Silver Clasp and then offers 10 coins.
        /// </summary>
        public void ParseSection84(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            ItemButton itemButton = new ItemButton(new Item("Silver Clasp", StorageType.Special));
            itemButton.Text = "RECORD THE SILVER CLASP";
            itemButton.Clicked += this.SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemButton);

            ChangeGoldButton changeGoldButton = new ChangeGoldButton(10);
            changeGoldButton.Text = "ACCEPT 10 GOLD CROWNS";
            changeGoldButton.Clicked += this.SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++htmlNr, changeGoldButton);
        }

        /// <summary>
        /// Combines a 2-point endurance loss with a meal. Both page flags are raised before their
        /// buttons are created.
        /// </summary>
        public void ParseSection93(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });

            this.SectionPage.IsLoseEnduranceSection = true;

            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(2) { Text = "LOSE 2 ENDURANCE" };
            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++htmlNr, loseEnduranceButton);

            this.SectionPage.IsMealSection = true;
            ButtonWithPadding buttonWithPadding = new ButtonWithPadding { Text = "EAT A MEAL" };
            buttonWithPadding.Clicked += this.SectionPage.MealClicked;
            sectionArea.Children.Insert(++htmlNr, buttonWithPadding);
        }

        /// <summary>
        /// Asks the player to give up backpack items, or skips the removal button entirely when the
        /// backpack is empty.
        /// </summary>
        public void ParseSection94(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // A snapshot list, used both for the count checks and as the pool handed to the
            // removal button.
            List<Item> backpackItems = this.SectionPage.Character.BackpackObs.ToList();
            // Both flags are true only for an empty backpack and false otherwise.
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { backpackItems.Count == 0, backpackItems.Count == 0 });

            // The early return happens after the text is rendered, so an empty backpack still
            // shows the section with no removal button.
            if (backpackItems.Count == 0)
            {
                return;
            }

            // The required count is capped by what is held. One item gives 1, while two or more
            // items give 2. For example, five items still require 2.
            var itemRemovalButton = new ItemRemovalButton(backpackItems,
                new Dictionary<StorageType, int> { {
                    StorageType.Backpack,
                    backpackItems.Count == 1 ? 1 : 2
                } });
            itemRemovalButton.Text = "CHOOSE 2 BACKPACK ITEMS";
            itemRemovalButton.Clicked += this.SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemRemovalButton);
        }

        /// <summary>
        /// Same opponent name as section 11 but with different figures (52, 40, 2). IsFightSection
        /// is raised first, as there.
        /// </summary>
        public void ParseSection96(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsFightSection = true;

            FightButton fightButton = new FightButton("Zhürc", 52, 40, false, false, 2, this.SectionPage.CurrentSection);
            fightButton.Clicked += this.SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++htmlNr, fightButton);
        }

        /// <summary>
        /// Reuses section 83's 3-coin payment gate.
        /// </summary>
        public void ParseSection97(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection83(article, sectionArea);
        }

        /// <summary>
        /// Section 116 forwards here.
        /// </summary>
        public void ParseSection98(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true, true });
            var potionList = new List<Item>();
            // The loop creates ten separate potion instances, so buying one does not share an
            // object with the others still offered.
            for (int i = 0; i < 10; i++)
            {
                potionList.Add(Item.CreateHealingPotion(2, "Potion of Laumspur", 4));
            }
            var marketButton = new MarketButton(potionList)
            {
                Text = "BUY ITEMS",
                UsableCurrencies = new List<CurrencyTypes> { CurrencyTypes.Nobles, CurrencyTypes.GoldCrowns }
            };
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);
        }

        /// <summary>
        /// Same deduction-and-doll pair as section 21 but for 7 coins, and this one also raises
        /// IsGoldSection first.
        /// </summary>
        public void ParseSection99(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsGoldSection = true;

            ChangeGoldButton changeGoldButton = new ChangeGoldButton(-7);
            changeGoldButton.Text = "SUBTRACT 7 GOLD CROWNS";
            changeGoldButton.Clicked += this.SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++htmlNr, changeGoldButton);

            ItemButton itemButton = new ItemButton(new Item("Nhang Doll", StorageType.Backpack));
            itemButton.Text = "RECORD THE NHANG DOLL";
            itemButton.Clicked += this.SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemButton);
        }

        /// <summary>
        /// Offers two Laumspur potions built with a first argument of 0, then a meal. No
        /// UsableCurrencies list is set on this market.
        /// </summary>
        public void ParseSection102(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4)
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);

            this.SectionPage.IsMealSection = true;
            ButtonWithPadding buttonWithPadding = new ButtonWithPadding { Text = "EAT A MEAL" };
            buttonWithPadding.Clicked += this.SectionPage.MealClicked;
            sectionArea.Children.Insert(++htmlNr, buttonWithPadding);
        }

        /// <summary>
        /// Two separate Potion of Liera instances with identical descriptions, one per potion on
        /// offer.
        /// </summary>
        public void ParseSection104(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Potion of Liera", StorageType.Backpack)
                {
                    Description = "Makes a person susceptible to mental suggestion."
                },
                new Item("Potion of Liera", StorageType.Backpack)
                {
                    Description = "Makes a person susceptible to mental suggestion."
                },
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);
        }

        /// <summary>
        /// Deletes the Bow and sets up a fight that starts disabled.
        /// </summary>
        public void ParseSection106(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            // RemoveItemButton names the item by its exact name and storage type, Weapon here.
            RemoveItemButton removeItemButton = new RemoveItemButton("Bow", StorageType.Weapon);
            removeItemButton.Text = "DELETE BOW";
            removeItemButton.Clicked += this.SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);

            this.SectionPage.IsFightSection = true;

            // Uses the five-argument FightButton constructor, unlike the seven-argument form in
            // sections 11 and 96.
            FightButton fightButton = new FightButton("Sesketera", 53, 42, this.SectionPage.CurrentSection, 0);
            fightButton.IsEnabled = false;
            fightButton.Clicked += this.SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++htmlNr, fightButton);
            // Stored on the page because the button starts disabled and nothing in this method
            // enables it. The page field is the reference through which it can be reached later.
            this.SectionPage.FightButton = fightButton;
        }

        /// <summary>
        /// Same riddle pattern as section 2, with the question also taken from the fourth article
        /// node and an answer of 120.
        /// </summary>
        public void ParseSection107(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            RiddleButton riddleButton = new RiddleButton(HttpUtility.HtmlDecode(article.ElementAt(3).InnerText), 120);
            riddleButton.Hint = "The answer is 120";
            riddleButton.Text = "ANSWER THE QUESTION";
            riddleButton.Clicked += this.SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++htmlNr, riddleButton);
        }

        /// <summary>
        /// Records Leonghi's Scroll. Section 275 later offers a button to remove an item of that
        /// exact name.
        /// </summary>
        public void ParseSection109(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true, true });

            ItemButton itemButton = new ItemButton(new Item("Leonghi's Scroll", StorageType.Special)
            {
                Description = "This scroll is kept in the pocket of your tunic."
            });
            itemButton.Text = "RECORD THE LEONGHI'S SCROLL";
            itemButton.Clicked += this.SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemButton);
        }

        /// <summary>
        /// Gates the first route on a 4-coin payment in GoldCrowns or Nobles.
        /// </summary>
        public void ParseSection114(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, true });

            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 4,
                new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles });
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = currencies.Count > 0;
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 4;
        }

        /// <summary>
        /// Reuses section 98's ten-potion market.
        /// </summary>
        public void ParseSection116(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection98(article, sectionArea);
        }

        /// <summary>
        /// Only the first of three flags depends on the character. The other two are always true.
        /// </summary>
        public void ParseSection126(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // Only GoldCrowns are counted here, not Nobles. For example, 9 crowns gives false and
            // 10 gives true.
            bool buyChainmail = this.SectionPage.Character.GoldCrowns >= 10;
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { buyChainmail, true, true });
        }

        /// <summary>
        /// Reuses section 12's endurance-loss setup.
        /// </summary>
        public void ParseSection128(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection12(article, sectionArea);
        }

        /// <summary>
        /// Gates the first route on a 2-coin payment, with no change to the second button.
        /// </summary>
        public void ParseSection138(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, true });
            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 2,
                new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles });
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = currencies.Count > 0;
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 2;
        }

        /// <summary>
        /// Records the Emerald Medallion as a Special item with its own description.
        /// </summary>
        public void ParseSection141(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            ItemButton itemButton = new ItemButton(new Item("Emerald Medallion", StorageType.Special)
            {
                Description = "This item is kept in the pocket of your tunic."
            });
            itemButton.Text = "RECORD THE EMERALD MEDALLION";
            itemButton.Clicked += this.SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemButton);
        }

        /// <summary>
        /// Reuses section 52's endurance loss and confiscation.
        /// </summary>
        public void ParseSection148(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection52(article, sectionArea);
        }

        /// <summary>
        /// A weapons market of six items. The Bow is the only one created without ItemStatus.Equip,
        /// which section 308 also does for its Bow.
        /// </summary>
        public void ParseSection152(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Spear", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Spear },
                new Item("Short Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.ShortSword },
                new Item("Mace", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Mace },
                new Item("Warhammer", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Warhammer },
                new Item("Bow", StorageType.Weapon) { WeaponType = WeaponType.Bow },
                new Item("Broadsword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Broadsword }
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);
        }

        /// <summary>
        /// Chooses the flag pair from the Elementalism discipline and adds a three-meal market
        /// regardless of the flags.
        /// </summary>
        public void ParseSection153(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            bool eleActive = this.SectionPage.Character.HasActiveDiscipline(Disciplines.Elementalism);
            // The two flags are opposite here, while section 220 keeps its second flag true
            // whether or not the discipline is active.
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { eleActive, !eleActive });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack)
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);
        }

        /// <summary>
        /// Chooses flags from Deliverance, opens a mixed market, and adds three sell buttons for
        /// items section 167 sells.
        /// </summary>
        public void ParseSection156(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            bool delActive = this.SectionPage.Character.HasActiveDiscipline(Disciplines.Deliverance);
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { delActive, !delActive });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword, Price = 2 },
                new Item("Whip", StorageType.Backpack) { Price = 2 },
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe, Price = 2 },
                new Item("Bow", StorageType.Weapon) { WeaponType = WeaponType.Bow, Price = 3 },
                new Item("6 Arrows", StorageType.Special) { Price = 2 },
                new Item("Spyglass", StorageType.Backpack) { Price = 3 },
               new Item("Quill Pen", StorageType.Backpack) { Price = 1 },
               new Item("Pot of Ink", StorageType.Backpack) { Price = 2 },
            })
            {
                Text = "BUY ITEMS",
                UsableCurrencies = new List<CurrencyTypes> { CurrencyTypes.Nobles, CurrencyTypes.GoldCrowns }
            };
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);

            // Each sell button is enabled only when a Special item with exactly that name is held.
            // Sales are priced in Nobles at 10, 15 and 20 respectively.
            RemoveItemButton removeItemButton = new RemoveItemButton("Pouch of Seota Dust", StorageType.Special)
            {
                SellPrice = 10,
                IsEnabled = this.SectionPage.Character.SpecialItemsObs.ToList().Exists(it => it.Name == "Pouch of Seota Dust"),
                Text = "SELL THE POUCH OF SEOTA DUST",
                SellPriceCurrency = CurrencyTypes.Nobles
            };
            removeItemButton.Clicked += this.SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);

            // The variable is reused because the previous button is already wired and inserted,
            // and the layout keeps its own reference to it.
            removeItemButton = new RemoveItemButton("Talisman of Defiance", StorageType.Special)
            {
                SellPrice = 15,
                IsEnabled = this.SectionPage.Character.SpecialItemsObs.ToList().Exists(it => it.Name == "Talisman of Defiance"),
                Text = "SELL THE TALISMAN OF DEFIANCE",
                SellPriceCurrency = CurrencyTypes.Nobles
            };
            removeItemButton.Clicked += this.SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);

            removeItemButton = new RemoveItemButton("Eye of Lhaz", StorageType.Special)
            {
                SellPrice = 20,
                IsEnabled = this.SectionPage.Character.SpecialItemsObs.ToList().Exists(it => it.Name == "Eye of Lhaz"),
                Text = "SELL THE EYE OF LHAZ",
                SellPriceCurrency = CurrencyTypes.Nobles
            };
            removeItemButton.Clicked += this.SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);
        }

        /// <summary>
        /// Offers a sale covering every held item except the Moonstone.
        /// </summary>
        public void ParseSection164(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            // Working on a copied list means RemoveAll drops the Moonstone from the offer without
            // touching the character's own Special items.
            var items = this.SectionPage.Character.SpecialItemsObs.ToList();
            items.RemoveAll(it => it.Name == "Moonstone");
            var allItems = new List<Item>();
            // The pool is ordered Special items first, then weapons, then backpack items.
            allItems.AddRange(items);
            allItems.AddRange(this.SectionPage.Character.WeaponsObs.ToList());
            allItems.AddRange(this.SectionPage.Character.BackpackObs.ToList());

            // The second argument is null and a per-storage table (Special 8, Backpack 1, Weapon
            // 2) is passed instead. PricesCurrency sets Nobles for this removal button.
            ItemRemovalButton itemRemovalButton = new ItemRemovalButton(allItems, null, new Dictionary<StorageType, int>
            {
                { StorageType.Special, 8 },
                { StorageType.Backpack, 1 },
                { StorageType.Weapon, 2 }
            })
            {
                PricesCurrency = CurrencyTypes.Nobles
            };

            itemRemovalButton.Text = "SELL ITEMS";
            itemRemovalButton.Clicked += this.SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemRemovalButton);
        }

        /// <summary>
        /// Sells three Special items, two of them built with the longer Item constructors whose
        /// extra arguments are passed positionally.
        /// </summary>
        public void ParseSection167(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Pouch of Seota Dust", StorageType.Special, ItemStatus.Use, 0,10)
                {
                    Description = "Restores 10 ENDURANCE points. One use only."
                },
                new Item("Talisman of Defiance", StorageType.Special, null, 2)
                {
                    Description = "Adds +2 to COMBAT SKILL."
                },
                new Item("Eye of Lhaz", StorageType.Special)
                {
                    Description = "Enables user to exert control over poisonous snakes."
                }
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);
        }

        /// <summary>
        /// Reuses section 78's history check.
        /// </summary>
        public void ParseSection170(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection78(article, sectionArea);
        }

        /// <summary>
        /// Reuses section 11's fight setup.
        /// </summary>
        public void ParseSection176(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection11(article, sectionArea);
        }

        /// <summary>
        /// Reuses section 81's retrieve button.
        /// </summary>
        public void ParseSection187(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection81(article, sectionArea);
        }

        /// <summary>
        /// Same button type as section 12 with the figures 7 and 9. The label adds the further
        /// 4-point loss to the text.
        /// </summary>
        public void ParseSection202(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsLoseEnduranceSection = true;

            OddEvenEnduranceLossButton oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(7, 9);
            oddEvenEnduranceLossButton.Text = "PICK A NUMBER (YOU WILL LOSE 4 FURTHER ENDURANCE POINTS)";
            oddEvenEnduranceLossButton.Clicked += this.SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++htmlNr, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// A smaller weapons market than section 7's, three of each, followed by an 8-Noble gain.
        /// </summary>
        public void ParseSection206(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true, true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword },
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword },
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword }
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);

            ChangeGoldButton changeGoldButton = new ChangeGoldButton(8, new List<CurrencyTypes> { CurrencyTypes.Nobles });
            changeGoldButton.Text = "ADD 8 NOBLES";
            changeGoldButton.Clicked += this.SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++htmlNr, changeGoldButton);
        }

        /// <summary>
        /// Same sequence as section 52 but with a 2-point endurance loss.
        /// </summary>
        public void ParseSection210(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsLoseEnduranceSection = true;

            var loseEnduranceButton = new LoseEnduranceButton(2) { Text = "LOSE 2 ENDURANCE" };
            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++htmlNr, loseEnduranceButton);

            this.SectionPage.IsConfiscateItemsSection = true;

            var confiscateItemsButton = new ConfiscateItemsButton(new List<StorageType> { StorageType.Backpack, StorageType.Weapon });
            confiscateItemsButton.Text = "CONFISCATE ITEMS";
            confiscateItemsButton.Clicked += this.SectionPage.ConfiscateItems_Clicked;
            sectionArea.Children.Insert(++htmlNr, confiscateItemsButton);
        }

        /// <summary>
        /// Same mutually exclusive payment gate as section 66.
        /// </summary>
        public void ParseSection211(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });
            // Can be bought with Nobles and GoldCrowns
            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 2,
                new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles });
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = currencies.Count > 0;
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 2;

            NextSectionButton nextSectionButtonLose = this.SectionPage.NextSectionButtons.ElementAt(1);
            // The second route is enabled exactly when the paid route is not.
            nextSectionButtonLose.IsEnabled = !nextSectionButton.IsEnabled;
        }

        /// <summary>
        /// Same meal market as section 153, but its second flag is always true.
        /// </summary>
        public void ParseSection220(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            bool eleActive = this.SectionPage.Character.HasActiveDiscipline(Disciplines.Elementalism);
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { eleActive, true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack)
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);
        }

        /// <summary>
        /// Always wipes money, then offers to give up one Special item other than the Moonstone if
        /// any remains.
        /// </summary>
        public void ParseSection223(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsGoldSection = true;
            ButtonWithPadding eraseAllMoneyButton = new ButtonWithPadding { Text = "ERASE ALL MONEY" };
            eraseAllMoneyButton.Clicked += this.SectionPage.EraseAllMoney_Clicked;
            sectionArea.Children.Insert(++htmlNr, eraseAllMoneyButton);


            // The Moonstone is filtered from a copy, so it is never offered and never removed by
            // this button.
            var items = this.SectionPage.Character.SpecialItemsObs.ToList();
            items.RemoveAll(it => it.Name == "Moonstone");
            // The money button is already inserted, so an empty list still leaves the erase-money
            // button in place.
            if (items.Count == 0)
            {
                return;
            }

            // Raised only when a removal button is actually added.
            this.SectionPage.IsItemRemovalSection = true;

            ItemRemovalButton removalButton = new ItemRemovalButton(items,
                new Dictionary<StorageType, int> { { StorageType.Special, 1 } });
            removalButton.Text = "CHOOSE 1 SPECIAL ITEM";
            removalButton.Clicked += this.SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++htmlNr, removalButton);
        }

        /// <summary>
        /// Random-number setup with both a high and a low endurance threshold, plus a
        /// GrandHuntmastery bonus of 2.
        /// </summary>
        public void ParseSection227(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });

            RandomNumberButton randomNumberButton =
                new RandomNumberButton
                {
                    Text = "PICK A NUMBER",
                    Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery },
                    DisciplineBonuses = new List<int> { 2 },
                    EndHighValue = 15,
                    EndHighChange = 1,
                    EndLowValue = 14,
                    EndLowChange = -1,
                    IsRandomEndurance = true
                };
            randomNumberButton.Clicked += this.SectionPage.RandomClicked;
            sectionArea.Children.Insert(++htmlNr, randomNumberButton);
        }

        /// <summary>
        /// Confiscation alone, without the endurance loss of sections 52 and 210. Section 345
        /// forwards here.
        /// </summary>
        public void ParseSection228(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });
            this.SectionPage.IsConfiscateItemsSection = true;

            var confiscateItemsButton = new ConfiscateItemsButton(new List<StorageType> { StorageType.Backpack, StorageType.Weapon });
            confiscateItemsButton.Text = "CONFISCATE ITEMS";
            confiscateItemsButton.Clicked += this.SectionPage.ConfiscateItems_Clicked;
            sectionArea.Children.Insert(++htmlNr, confiscateItemsButton);
        }

        /// <summary>
        /// Reuses section 81's retrieve button.
        /// </summary>
        public void ParseSection234(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection81(article, sectionArea);
        }

        /// <summary>
        /// Only the low-end endurance values are set. Every other RandomNumberButton property keeps
        /// its default.
        /// </summary>
        public void ParseSection248(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });

            RandomNumberButton randomNumberButton =
                new RandomNumberButton
                {
                    Text = "PICK A NUMBER",
                    EndLowValue = 8,
                    EndLowChange = -1,
                    IsRandomEndurance = true
                };
            randomNumberButton.Clicked += this.SectionPage.RandomClicked;
            sectionArea.Children.Insert(++htmlNr, randomNumberButton);
        }

        /// <summary>
        /// Deducts one coin of either kind and makes the two routes' second enabled state depend on
        /// two disciplines.
        /// </summary>
        public void ParseSection264(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // Both disciplines are read before rendering and applied to the buttons afterwards.
            bool telActive = this.SectionPage.Character.HasActiveDiscipline(Disciplines.Telegnosis);
            bool alActive = this.SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false, false });

            this.SectionPage.IsGoldSection = true;
            // A single button with -1 and a list of both currencies, matching its label.
            ChangeGoldButton changeGoldButton = new ChangeGoldButton(-1, new List<CurrencyTypes>
            {
                CurrencyTypes.GoldCrowns,
                CurrencyTypes.Nobles
            });
            changeGoldButton.Text = "ERASE EITHER 1 GOLD CROWN OR 1 NOBLE";
            changeGoldButton.Clicked += this.SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++htmlNr, changeGoldButton);

            // The first route follows Telegnosis and the second KaiAlchemy. Each gets its own
            // flag, so both, one or neither may end up set.
            this.SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = telActive;
            this.SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = alActive;
        }

        /// <summary>
        /// Records a Bottle of Scava, which section 278 can later sell.
        /// </summary>
        public void ParseSection271(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true, true });

            ItemButton itemButton = new ItemButton(new Item("Bottle of Scava", StorageType.Backpack) { Description = "Cherry-coloured liqueur." });
            itemButton.Text = "RECORD THE BOTTLE OF SCAVA";
            itemButton.Clicked += this.SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemButton);
        }

        /// <summary>
        /// Same shape as section 264, but with a scroll removal, and Elementalism decides the first
        /// route.
        /// </summary>
        public void ParseSection275(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            bool eleActive = this.SectionPage.Character.HasActiveDiscipline(Disciplines.Elementalism);
            bool alActive = this.SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false, false });

            // Removes an item by the exact name recorded in section 109.
            RemoveItemButton removeItemButton = new RemoveItemButton("Leonghi's Scroll", StorageType.Special);
            removeItemButton.Text = "REMOVE THE SCROLL";
            removeItemButton.Clicked += this.SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);

            this.SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = eleActive;
            this.SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = alActive;
        }

        /// <summary>
        /// Three sell buttons priced in Nobles, each enabled only if the named item is held in the
        /// storage it is looked up in.
        /// </summary>
        public void ParseSection278(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, true });

            RemoveItemButton removeItemButton = new RemoveItemButton("Nhang Doll", StorageType.Backpack)
            {
                SellPrice = 12,
                IsEnabled = this.SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Nhang Doll"),
                Text = "SELL THE NHANG DOLL",
                SellPriceCurrency = CurrencyTypes.Nobles,
            };
            removeItemButton.Clicked += this.SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);

            removeItemButton = new RemoveItemButton("Crystal Prism", StorageType.Special)
            {
                SellPrice = 8,
                IsEnabled = this.SectionPage.Character.SpecialItemsObs.ToList().Exists(it => it.Name == "Crystal Prism"),
                Text = "SELL THE CRYSTAL PRISM",
                SellPriceCurrency = CurrencyTypes.Nobles,
            };
            removeItemButton.Clicked += this.SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);

            removeItemButton = new RemoveItemButton("Bottle of Scava", StorageType.Backpack)
            {
                SellPrice = 4,
                IsEnabled = this.SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Bottle of Scava"),
                Text = "SELL THE BOTTLE OF SCAVA",
                SellPriceCurrency = CurrencyTypes.Nobles,
            };
            removeItemButton.Clicked += this.SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);

            // Fixed states, not derived from the character: the first route's second state is true
            // and the second's is false.
            this.SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = true;
            this.SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = false;
        }

        /// <summary>
        /// Chooses the flag pair from whether the Siyen Crown is held.
        /// </summary>
        public void ParseSection280(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            // Searches Character.Items, not one of the per-storage collections, so a match in any
            // storage counts.
            bool hasItem = this.SectionPage.Character.Items.Exists(it => it.Name == "Siyen Crown");
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { hasItem, !hasItem });
        }

        /// <summary>
        /// Asks for one backpack item, or skips the removal button when the backpack is empty.
        /// Section 295 forwards here.
        /// </summary>
        public void ParseSection287(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            List<Item> backpackItems = this.SectionPage.Character.BackpackObs.ToList();
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool>
            { backpackItems.Count == 0 });

            if (backpackItems.Count == 0)
            {
                // The section text is still rendered before this return, but no removal flag or
                // button is set.
                return;
            }

            this.SectionPage.IsItemRemovalSection = true;

            var itemRemovalButton = new ItemRemovalButton(backpackItems,
                new Dictionary<StorageType, int> { { StorageType.Backpack, 1 } });
            itemRemovalButton.Text = "CHOOSE 1 BACKPACK ITEM";
            itemRemovalButton.Clicked += this.SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++htmlNr, itemRemovalButton);
        }

        /// <summary>
        /// Reuses section 287's single-item removal.
        /// </summary>
        public void ParseSection295(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection287(article, sectionArea);
        }

        /// <summary>
        /// Gates the first route on a 6-coin payment, the largest cost among these payment gates.
        /// </summary>
        public void ParseSection300(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, true });
            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 6,
            new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles });
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = currencies.Count > 0;
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 6;
        }

        /// <summary>
        /// Reuses section 81's retrieve button.
        /// </summary>
        public void ParseSection302(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection81(article, sectionArea);
        }

        /// <summary>
        /// Adds a button bound to DeleteThirdBackpackItem_Clicked. Unlike section 54, no page flag
        /// is raised first.
        /// </summary>
        public void ParseSection304(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            ButtonWithPadding buttonWithPadding = new ButtonWithPadding { Text = "REMOVE THIRD BACKPACK ITEM" };
            buttonWithPadding.Clicked += this.SectionPage.DeleteThirdBackpackItem_Clicked;
            sectionArea.Children.Insert(++htmlNr, buttonWithPadding);
        }

        /// <summary>
        /// A ten-item market with no prices or currency restriction set on the items or the button.
        /// </summary>
        public void ParseSection308(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Bow", StorageType.Weapon) { WeaponType = WeaponType.Bow },
                new Item("6 Arrows", StorageType.Special),
                new Item("Spear", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Spear },
                new Item("Rope", StorageType.Backpack),
                new Item("3 Fish Hooks", StorageType.Backpack),
                new Item("Bottle of Rice Wine", StorageType.Backpack),
                new Item("Soap", StorageType.Backpack),
                new Item("Short Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.ShortSword },
                new Item("Lantern", StorageType.Backpack),
                new Item("Crystal Prism", StorageType.Special),
            });
            marketButton.Clicked += this.SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++htmlNr, marketButton);
        }

        /// <summary>
        /// Same button type as section 12 with the figures 4 and 2.
        /// </summary>
        public void ParseSection311(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            this.SectionPage.IsLoseEnduranceSection = true;

            OddEvenEnduranceLossButton oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(4, 2);
            oddEvenEnduranceLossButton.Text = "PICK A NUMBER";
            oddEvenEnduranceLossButton.Clicked += this.SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++htmlNr, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// Erases the item whose presence section 280 checks for.
        /// </summary>
        public void ParseSection333(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false });

            RemoveItemButton removeItemButton = new RemoveItemButton("Siyen Crown", StorageType.Special);
            removeItemButton.Text = "ERASE THE SIYEN CROWN";
            removeItemButton.Clicked += this.SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++htmlNr, removeItemButton);
        }

        /// <summary>
        /// An endurance loss plus a payment gate that, unlike sections 66 and 211, sets
        /// SecondEnabledState rather than IsEnabled on both next-section buttons.
        /// </summary>
        public void ParseSection341(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            int htmlNr = this.SectionParser.CreateSpecialSection(article, sectionArea, new List<bool> { false, false });

            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3) { Text = "LOSE 3 ENDURANCE" };
            loseEnduranceButton.Clicked += this.SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++htmlNr, loseEnduranceButton);
            // Can be bought with Nobles and GoldCrowns
            List<string> currencies = CurrencyHelper.CanPayInCurrenciesString(this.SectionPage.Character, 2,
                new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Nobles });
            NextSectionButton nextSectionButton = this.SectionPage.NextSectionButtons.ElementAt(0);
            // Only the second enabled state is driven by the payment check. IsEnabled keeps
            // whatever value CreateSpecialSection produced.
            nextSectionButton.SecondEnabledState = currencies.Count > 0;
            nextSectionButton.CanPayInCurrencies = currencies;
            nextSectionButton.GoldToPay = 2;

            NextSectionButton nextSectionButtonLose = this.SectionPage.NextSectionButtons.ElementAt(1);
            // The two routes' second states stay opposite, so exactly one of them is true.
            nextSectionButtonLose.SecondEnabledState = !nextSectionButton.SecondEnabledState;
        }

        /// <summary>
        /// Reuses section 228's confiscation.
        /// </summary>
        public void ParseSection345(IEnumerable<HtmlNode> article, StackLayout sectionArea)
        {
            this.ParseSection228(article, sectionArea);
        }

        #endregion
    }
}
