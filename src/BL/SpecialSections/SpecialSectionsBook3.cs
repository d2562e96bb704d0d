/*
 * Builds the extra controls for the sections of one game book that need game actions as well as
 * plain text and links. Each ParseSection method first passes the section's HTML nodes and a list
 * of flags, worked out from the character's state, to SectionParser.CreateSpecialSection. It then
 * inserts buttons for fights, endurance changes, markets, gold, item removal, riddles and random
 * numbers just below the index that call returns. Every button is wired to a handler on the shared
 * SectionPage, and most methods also set the matching Is...Section flag on that page. Several
 * section numbers reuse another section's method by calling it directly. The class also exposes a
 * static grid of digits and a map from fight type to section numbers.
 */
using HtmlAgilityPack;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.UIL.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LoneWolf.Droid.BL.SpecialSections
{
    /// <summary>
    /// One public method per special section; all of them work on the SectionPage and SectionParser
    /// given to the constructor, so both must be set before any ParseSection method is called.
    /// </summary>
    internal class SpecialSectionsBook3 : ISpecialSections
    {

        /// <summary>
        /// Source of the Character, the NextSectionButtons, the Is...Section flags and every click
        /// handler used here; the buttons created in this class call back into this page.
        /// </summary>
        public SectionPage SectionPage { get; set; }
        /// <summary>
        /// Renders a section's nodes; the int that CreateSpecialSection returns is the child index
        /// after which each method inserts its own buttons.
        /// </summary>
        public SectionParser SectionParser { get; set; }
        /// <summary>
        /// Filled once in the constructor; the setter is public, so the map can be replaced after
        /// construction.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }
        /// <summary>
        /// Static, so it can be read without an instance; the getter builds a new 10 by 10 array on
        /// every access, so a caller that writes into the result changes only its own copy, and
        /// each read allocates all 100 entries.
        /// </summary>
        public static int[,] RandomNumberTable
        {
            get
            {
                // Rows and columns both run from index 0 to 9, and every entry is a single digit
                // from 0 to 9.
                return new int[10, 10] {
                    {1, 5, 0, 1, 6, 2, 9, 7, 8, 1},
                    {0, 3, 0, 1, 7, 4, 8, 1, 6, 5},
                    {7, 5, 2, 0, 5, 9, 4, 6, 1, 4},
                    {6, 1, 7, 6, 4, 5, 8, 0, 5, 3},
                    {4, 7, 9, 4, 2, 6, 0, 3, 8, 3} ,
                    {0, 4, 4, 7, 8, 0, 7, 5, 0, 2},
                    {9, 3, 6, 0, 5, 8, 7, 4, 9, 2},
                    {2, 4, 2, 7, 8, 5, 9, 1, 6, 5} ,
                    {5, 2, 4, 8, 2, 5, 4, 6, 1, 6},
                    {8, 7, 2, 6, 6, 2, 1, 8, 5, 0}
                };
            }
        }

        /// <summary>
        /// Stores the page and parser, then builds the weapon map; no section is parsed here, so
        /// nothing is added to the page yet.
        /// </summary>
        public SpecialSectionsBook3(SectionPage sectionPage, SectionParser sectionParser)
        {
            SectionPage = sectionPage;
            SectionParser = sectionParser;
            // Each instance gets its own dictionary, because GetKaiWeaponBonuses builds a new one
            // on every call.
            KaiWeaponBonuses = GetKaiWeaponBonuses();
        }

        /// <summary>
        /// Maps four fight types to sets of section numbers; every number in these sets matches a
        /// section in this class whose method adds a FightButton, such as 10, 60, 83 and 254.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            // This local has the same name as the property and hides it inside this method, so
            // every Add below goes to the new dictionary and not to the property.
            var KaiWeaponBonuses = new Dictionary<FightType, HashSet<int>>();
            // Dictionary.Add throws on a repeated key, so each fight type may be added only once;
            // a section number can still appear under several types, as 217 and 244 do under both
            // Dagger and Axe.
            KaiWeaponBonuses.Add(FightType.Dagger, new HashSet<int>() { 254, 217, 244, 25 });
            // Sword has the most entries, ten; 10 and 301 are also listed under Spear, and both
            // sections render through ParseSection10.
            KaiWeaponBonuses.Add(FightType.Sword, new HashSet<int>() { 107, 60, 10, 301, 159, 34, 128, 284, 103, 83 });
            // 60 and 103 are shared with Sword, and 217 and 244 with Dagger.
            KaiWeaponBonuses.Add(FightType.Axe, new HashSet<int>() { 60, 217, 244, 103 });
            KaiWeaponBonuses.Add(FightType.Spear, new HashSet<int>() { 10, 301 });
            return KaiWeaponBonuses;
        }

        /// <summary>
        /// With book 2 in CompletedBooksList the flags are {true, false}; otherwise they are
        /// {false, true}, so exactly one of the two is set.
        /// </summary>
        public void ParseSection1(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var hasHistoryFromBook2 = SectionPage.Character.CompletedBooksList.Contains(2);
            
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { hasHistoryFromBook2, !hasHistoryFromBook2 });
        }

        /// <summary>
        /// Asks the player to give up one backpack item, one weapon, both or neither, depending on
        /// what the character carries; each button is added only when there is something of that
        /// kind to take.
        /// </summary>
        public void ParseSection3(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Copied with ToList, so the count checks and the list given to the removal button see
            // the same snapshot.
            var backpackObs = SectionPage.Character.BackpackObs.ToList();
            var hasWeapons = SectionPage.Character.WeaponsObs.ToList().Count > 0;

            // The single flag is true only when the character has no backpack items and no
            // weapons, which is exactly the case where neither button below is added.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { backpackObs.Count == 0 && !hasWeapons });


            if (backpackObs.Count > 0)
            {
                // The page flag is set together with the button, so the page knows a removal is
                // pending in this section.
                SectionPage.IsItemRemovalSection = true;
                var itemRemovalButton = new ItemRemovalButton(backpackObs, new Dictionary<StorageType, int> { { StorageType.Backpack, 1 } })
                {
                    Text = "CHOOSE 1 BACKPACK ITEM"
                };
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                // ++bottomPosition places this button right under the section text; the weapon
                // button below then lands after it, so swapping the two blocks swaps their order
                // on screen.
                sectionArea.Children.Insert(++bottomPosition, itemRemovalButton);
            }

            if (hasWeapons)
            {
                // Weapon removal uses a plain button and the page's RemoveWeapon_Clicked handler,
                // unlike backpack removal, which carries its own item list and counts.
                SectionPage.IsWeaponRemovalSection = true;
                var weaponRemovalButton = new ButtonWithPadding()
                {
                    Text = "CHOOSE 1 WEAPON"
                };
                weaponRemovalButton.Clicked += SectionPage.RemoveWeapon_Clicked;
                sectionArea.Children.Insert(++bottomPosition, weaponRemovalButton);
            }
        }

        /// <summary>
        /// Offers a market with two items, then a button that adds 100 Rens; the market button
        /// always comes first.
        /// </summary>
        public void ParseSection4(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            // The two items are offered as they are, with no Price set, unlike the priced list in
            // ParseSection166.
            List<Item> saleItems = new List<Item>() {
                new Item("Jewelled Knife", StorageType.Backpack),
                new Item("Silver Signet Ring", StorageType.Backpack)
            };
            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);


            // A positive amount adds money; ParseSection32 passes -2 to take money instead.
            var changeGoldButton = new ChangeGoldButton(100, new List<CurrencyTypes> { CurrencyTypes.Rens });
            changeGoldButton.Text = "ADD 100 RENS";
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++bottomPosition, changeGoldButton);
        }

        /// <summary>
        /// Costs 1 endurance and then opens a market of three healing potions.
        /// </summary>
        public void ParseSection8(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Endurance and market buttons are always added, so the single flag is false.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            // Set before the button is added, like every other Is...Section flag in this class.
            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(1)
            {
                Text = "LOSE 1 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);

            // Three separate Item objects built with the same arguments, so each potion is a
            // distinct entry in the market.
            List<Item> saleItems = new List<Item>() {
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4)
            };
            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Also used for section 301, which calls this method unchanged.
        /// </summary>
        public void ParseSection10(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            // Uses the eight-argument FightButton overload; the trailing 5 and 100 also appear in
            // sections 34, 103, 128, 159, 254 and 284, while 107 passes -5 and 1 instead.
            FightButton fightButton = new FightButton("Bavazanur (Winged Agarashi—wounded)", 38, 30, true, false, 5, 100, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// Costs 5 endurance and then, if the backpack is not empty, removes up to four backpack
        /// items.
        /// </summary>
        public void ParseSection24(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Taken before CreateSpecialSection, so the removal count reflects the backpack as it
            // was when the section opened.
            var backpackObs = SectionPage.Character.BackpackObs.ToList();

            // Two flags, both false, since nothing here depends on the character's state.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(5)
            {
                Text = "LOSE 5 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);

            if (backpackObs.Count > 0)
            {
                SectionPage.IsItemRemovalSection = true;

                // The required count is capped at the backpack size: 7 items require 4, while 2
                // items require only 2.
                var itemRemovalButton = new ItemRemovalButton(backpackObs, new Dictionary<StorageType, int> { { StorageType.Backpack, backpackObs.Count > 4 ? 4 : backpackObs.Count } })
                {
                    // The label always says 4, even when the cap above asks for fewer.
                    Text = "CHOOSE 4 BACKPACK ITEMS"
                };
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++bottomPosition, itemRemovalButton);
            }
        }

        /// <summary>
        /// Only a plain fight button is added, with the four-argument FightButton overload.
        /// </summary>
        public void ParseSection25(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });
            SectionPage.IsFightSection = true;
            // The hunting party cannot be evaded, so this is a plain fight.
            FightButton fightButton = new FightButton("Hunting party", 47, 40, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }


        /// <summary>
        /// Always offers a meal, then either a 2-coin fee in Gold Crowns or Lunes or, if that
        /// cannot be paid, the loss of one backpack item or weapon.
        /// </summary>
        public void ParseSection32(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsMealSection = true;
            var mealButton = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };
            mealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++bottomPosition, mealButton);

            // CanPayInCurrenciesString returns a collection; the fee is payable when it has at
            // least one entry for an amount of 2 in the listed currencies.
            if (CurrencyHelper.CanPayInCurrenciesString(SectionPage.Character, 2, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Lunes }).Count > 0)
            {
                SectionPage.IsGoldSection = true;
                // The negative amount takes the fee from the listed currencies instead of adding
                // to them.
                var changeGoldButton = new ChangeGoldButton(-2, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Lunes });
                changeGoldButton.Text = "PAY FEE";
                changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
                sectionArea.Children.Insert(++bottomPosition, changeGoldButton);
                // Returning here makes the fee and the item loss mutually exclusive: a character
                // who can pay is never shown the removal button.
                return;
            }

            // Reached only when the fee cannot be paid; if the backpack and weapon lists are both
            // empty as well, no further button is added.
            var backpackObs = SectionPage.Character.BackpackObs.ToList();
            var weaponsObs = SectionPage.Character.WeaponsObs.ToList();
            if (backpackObs.Count > 0 || weaponsObs.Count > 0)
            {
                SectionPage.IsItemRemovalSection = true;
                // One list holds both kinds, so a single dialog can offer backpack items and
                // weapons together.
                var removableItems = new List<Item>();
                removableItems.AddRange(backpackObs);
                removableItems.AddRange(weaponsObs);
                // One item of each storage type is asked for; the label says "OR", but the counts
                // are what reach the removal dialog.
                var itemRemovalButton = new ItemRemovalButton(removableItems, new Dictionary<StorageType, int> { { StorageType.Backpack, 1 }, { StorageType.Weapon, 1 } })
                {
                    Text = "CHOOSE 1 BACKPACK ITEM OR WEAPON"
                };
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++bottomPosition, itemRemovalButton);
            }
        }

        /// <summary>
        /// Costs 3 endurance, then offers a meal.
        /// </summary>
        public void ParseSection33(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // The single flag is false, so the section's choices are rendered without a
            // state-based condition.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(3)
            {
                Text = "LOSE 3 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            var mealButton = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };
            mealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++bottomPosition, mealButton);
        }

        /// <summary>
        /// A fight against Cavalian Bandits that is judged by rounds; sections 128 and 284 build
        /// the same enemy with 5 and 4 rounds.
        /// </summary>
        public void ParseSection34(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Cavalian Bandits", 40, 36, false, false, 5, 100, SectionPage.CurrentSection);
            // RoundsForNextSection is read by RoundsFight_Clicked, which is the handler used here
            // instead of Fight_Clicked.
            fightButton.RoundsForNextSection = 3;
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// Offers a currency exchange from Gold Crowns to Lunes; ParseSection74 builds the same
        /// button for Torqs with 0.25.
        /// </summary>
        public void ParseSection37(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            // The rate 0.2 goes to the button as given; CurrencyExchangeButton_Clicked on the page
            // performs the conversion.
            var currencyExchangeButton = new CurrencyExchangeButton(CurrencyTypes.GoldCrowns, CurrencyTypes.Lunes, 0.2);
            currencyExchangeButton.Clicked += SectionPage.CurrencyExchangeButton_Clicked;
            sectionArea.Children.Insert(++bottomPosition, currencyExchangeButton);
        }

        /// <summary>
        /// Lets the player take back confiscated items and offers a market; sections 150 and 211
        /// reuse this method unchanged.
        /// </summary>
        public void ParseSection39(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            // A plain button whose work is done entirely by the page's
            // RetrieveConfiscatedItems_Clicked.
            var retrieveConfiscatedItemsButton = new ButtonWithPadding
            {
                Text = "RETRIEVE CONFISCATED ITEMS"
            };
            retrieveConfiscatedItemsButton.Clicked += SectionPage.RetrieveConfiscatedItems_Clicked;
            sectionArea.Children.Insert(++bottomPosition, retrieveConfiscatedItemsButton);

            // Spear and Axe are created with ItemStatus.Equip and the Bow without it; each weapon
            // carries a WeaponType as well as its name.
            List<Item> saleItems = new List<Item>() {
                new Item("Bow", StorageType.Weapon) { WeaponType = WeaponType.Bow },
                new Item("6 Arrows", StorageType.Special),
                new Item("Meal", StorageType.Backpack),
                new Item("Spear", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Spear },
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe }
            };
            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Sets the flags from whether any item named exactly "Sadanzo's Seal" is held; section 116
        /// uses this same method.
        /// </summary>
        public void ParseSection44(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Searches Character.Items, not one storage list, so the seal counts wherever it is
            // stored.
            var itemInStock = SectionPage.Character.Items.ToList().Exists(item => item.Name == "Sadanzo's Seal");
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { itemInStock, !itemInStock });
        }

        /// <summary>
        /// The flags depend on holding a Riverboat Ticket, but the restore button is added either
        /// way.
        /// </summary>
        public void ParseSection46(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // A name match in Character.Items, so the ticket counts in any storage list.
            var itemInStock = SectionPage.Character.Items.ToList().Exists(item => item.Name == "Riverboat Ticket");

            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { itemInStock, !itemInStock });

            // Restoring 3 endurance is offered whichever flag is set.
            var restoreEnduranceButton = new RestoreEnduranceButton(3)
            {
                Text = "RESTORE 3 ENDURANCE"
            };
            restoreEnduranceButton.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, restoreEnduranceButton);
        }

        /// <summary>
        /// Keeps the first next-section choice disabled unless the character can pay 2 in Gold
        /// Crowns or Lunes.
        /// </summary>
        public void ParseSection52(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // The second flag is true, the first false; the first choice is handled below.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, true });

            // Computed after CreateSpecialSection, which must already have filled
            // NextSectionButtons for the lookup below to work.
            var canPayInCurrenceis = CurrencyHelper.CanPayInCurrenciesString(SectionPage.Character, 2, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Lunes });

            // ElementAt(0) throws if no next-section button exists, so this section must render at
            // least one.
            var nextSectionButton = SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = canPayInCurrenceis.Count > 0;
            // The button keeps the full list of usable currencies along with the amount of 2, so
            // it can charge the fee when clicked.
            nextSectionButton.CanPayInCurrencies = canPayInCurrenceis;
            nextSectionButton.GoldToPay = 2;
        }

        /// <summary>
        /// Flags follow whether a "Stone Dagger" is held anywhere in Items; ParseSection185 is
        /// where that item is added.
        /// </summary>
        public void ParseSection55(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var itemInStock = SectionPage.Character.Items.ToList().Exists(item => item.Name == "Stone Dagger");
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { itemInStock, !itemInStock });
        }

        /// <summary>
        /// A fight in which each round is resolved through SingleRoundFight_Clicked.
        /// </summary>
        public void ParseSection60(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false, false });

            SectionPage.IsFightSection = true;
            // Named arguments pick the overload with evasionLength set to 0; the enemy values are
            // 42 and 36.
            FightButton fightButton = new FightButton("Zhakka (warrior-mage)", 42, 36, sectionNumber: SectionPage.CurrentSection, evasionLength: 0);
            fightButton.Clicked += SectionPage.SingleRoundFight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
            // Also stored on the page, so the page can reach this button after it has been
            // created.
            SectionPage.FightButton = fightButton;
        }

        /// <summary>
        /// A market of three healing potions under a true flag; section 310 calls this method
        /// unchanged.
        /// </summary>
        public void ParseSection64(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            List<Item> saleItems = new List<Item>() {
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4)
            };

            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }


        /// <summary>
        /// Adds the Riverboat Ticket as a special item; sections 181, 309 and 320 all call this
        /// method.
        /// </summary>
        public void ParseSection65(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            // Size is 0 here, as it is for the scroll in 75 and the key in 132 and 145; the Stone
            // Dagger in 185 leaves Size unset.
            var itemButton = new ItemButton(new Item("Riverboat Ticket", StorageType.Special) { Size = 0 });
            itemButton.Text = "RECORD THE RIVERBOAT TICKET";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, itemButton);
        }

        /// <summary>
        /// A random-number pick with a bonus for one item; section 197 calls this method.
        /// </summary>
        public void ParseSection66(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            var randomNumberButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER"
            };
            // Bonuses are keyed by item name, so only an item named exactly "Dagger" gives the +2.
            randomNumberButton.ItemBonuses = new Dictionary<string, int>() { { "Dagger", 2 } };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++bottomPosition, randomNumberButton);
        }


        /// <summary>
        /// Exchange from Gold Crowns to Torqs at 0.25.
        /// </summary>
        public void ParseSection74(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            var currencyExchangeButton = new CurrencyExchangeButton(CurrencyTypes.GoldCrowns, CurrencyTypes.Torqs, 0.25);
            currencyExchangeButton.Clicked += SectionPage.CurrencyExchangeButton_Clicked;
            sectionArea.Children.Insert(++bottomPosition, currencyExchangeButton);
        }

        /// <summary>
        /// Adds Sadanzo's Scroll as a special item with Size 0; ParseSection118 later looks for
        /// this name in SpecialItemsObs.
        /// </summary>
        public void ParseSection75(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            var itemButton = new ItemButton(new Item("Sadanzo's Scroll", StorageType.Special) { Size = 0 });
            itemButton.Text = "TAKE SADANZO'S SCROLL";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, itemButton);
        }

        /// <summary>
        /// A random-number pick with a discipline bonus and an item bonus.
        /// </summary>
        public void ParseSection76(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            var randomNumberButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER"
            };
            // Disciplines and DisciplineBonuses are kept in the same order here, one bonus per
            // discipline, so GrandHuntmastery is paired with 2.
            randomNumberButton.Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery };
            randomNumberButton.DisciplineBonuses = new List<int> { 2 };
            // Holding an item named "Rope" adds 1 on top of any discipline bonus.
            randomNumberButton.ItemBonuses = new Dictionary<string, int>() { { "Rope", 1 } };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++bottomPosition, randomNumberButton);
        }

        /// <summary>
        /// Flags follow whether the character's history contains the entry "3-104".
        /// </summary>
        public void ParseSection80(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Only an exact string match counts; FirstOrDefault returns null when nothing matches,
            // so the comparison with null acts as an existence test.
            var visitedSection = SectionPage.Character.SectionHistory.FirstOrDefault(his => his == "3-104") != null;

            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { visitedSection, !visitedSection });
        }

        /// <summary>
        /// A plain fight built with the six-argument overload.
        /// </summary>
        public void ParseSection83(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            // The two booleans are true and false here; ParseSection217 passes true and true to
            // the same overload.
            FightButton fightButton = new FightButton("Baron Sadanzo (with Gem of Naar)", 54, 36, true, false, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// A random pick that can also change endurance, with discipline bonuses.
        /// </summary>
        public void ParseSection100(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false, false });

            // EndHighValue, EndHighChange and IsRandomEndurance are set together; ParseSection175
            // uses the low-side pair instead, with 15 and 1.
            var randomNumberButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                EndHighValue = 20,
                EndHighChange = 1,
                IsRandomEndurance = true,
                Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery, Disciplines.Assimilance },
                DisciplineBonuses = new List<int> { 3, 2 }
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++bottomPosition, randomNumberButton);
        }

        /// <summary>
        /// A fight using the eight-argument overload with the same trailing 5 and 100 as section
        /// 10.
        /// </summary>
        public void ParseSection103(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Peutrimax (with magical sword)", 53, 38, true, false, 5, 100, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// Costs 3 endurance and adds a fight that starts disabled.
        /// </summary>
        public void ParseSection107(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(3)
            {
                Text = "LOSE 3 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);

            SectionPage.IsFightSection = true;
            // This fight passes -5 and 1, unlike the 5 and 100 used by the other eight-argument
            // fights in this class.
            FightButton fightButton = new FightButton("Tehda Stables Guard", 24, 24, false, false, -5, 1, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            // Disabled when created; because the button is also stored on the page, the page is
            // the place that can enable it later.
            fightButton.IsEnabled = false;
            // Overwrites any earlier FightButton reference on the page with this one.
            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// Charges 2 Gold Crowns and sets up a random pick that starts disabled; section 209 calls
        /// this method.
        /// </summary>
        public void ParseSection112(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // The coins are taken while the section is being built, before anything is rendered,
            // and again on every call.
            SectionPage.Character.ChangeCoinsAmmount(-2, CurrencyTypes.GoldCrowns);

            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });
            // The entry layout goes right under the text and the random button under the layout,
            // since each insert uses the next index.
            sectionArea.Children.Insert(++bottomPosition, SectionPage.CreateEntryLayout(EntryLayoutType.RandomNumberEnhance));

            // Stored on the page rather than in a local, replacing any previous RandomNumberButton
            // there, so the page can enable it later.
            SectionPage.RandomNumberButton = new RandomNumberButton();
            SectionPage.RandomNumberButton.Clicked += SectionPage.RandomClicked;
            // Starts disabled; nothing in this method enables it.
            SectionPage.RandomNumberButton.IsEnabled = false;
            SectionPage.RandomNumberButton.Text = "PICK A NUMBER";
            sectionArea.Children.Insert(++bottomPosition, SectionPage.RandomNumberButton);
        }

        /// <summary>
        /// A riddle whose question text is the third node of the section.
        /// </summary>
        public void ParseSection113(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            // ElementAt(2) needs at least three nodes and throws otherwise; HtmlDecode turns HTML
            // entities in the node text into plain characters, and 240 is the number given to the
            // button.
            var riddleButton = new RiddleButton(System.Web.HttpUtility.HtmlDecode(nodesFromPage.ElementAt(2).InnerText), 240)
            {
                // The hint gives the leading digits "24" of the 240 passed above; sections 178 and
                // 306 follow the same pattern.
                Hint = "The first two numbers are 24",
                Text = "ANSWER THE QUESTION"
            };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++bottomPosition, riddleButton);
        }

        /// <summary>
        /// Reuses the seal check of section 44.
        /// </summary>
        public void ParseSection116(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection44(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// An odd/even endurance loss with the values 2 and 4.
        /// </summary>
        public void ParseSection117(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            // Section 122 passes the same two values in reverse order, 4 and 2, so the order of
            // the arguments matters.
            var oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(2, 4)
            {
                Text = "PICK A NUMBER"
            };
            oddEvenEnduranceLossButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++bottomPosition, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// Flags follow whether Sadanzo's Scroll is among the special items; sections 250 and 293
        /// call this method.
        /// </summary>
        public void ParseSection118(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Searches SpecialItemsObs only, matching the Special storage used when ParseSection75
            // adds the scroll.
            var inStock = SectionPage.Character.SpecialItemsObs.ToList().Exists(item => item.Name == "Sadanzo's Scroll");
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { inStock, !inStock });
        }

        /// <summary>
        /// Five buttons for selling backpack items for Lunes, each enabled only if that item is
        /// currently in the backpack.
        /// </summary>
        public void ParseSection120(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Both flags are true, so the section's choices are not gated by state.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true, true });

            // The enabled check matches the exact name in BackpackObs at build time; prices run 6,
            // 8, 10, 20 and 24 Lunes.
            var sellItem = new RemoveItemButton("Tinderbox", StorageType.Backpack)
            {
                SellPrice = 6,
                IsEnabled = SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Tinderbox"),
                Text = "SELL THE TINDERBOX FOR 6 LUNES",
                SellPriceCurrency = CurrencyTypes.Lunes
            };
            sellItem.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, sellItem);

            // The variable is reused, but the previous button has already been inserted with its
            // handler attached, so reassigning it leaves that button unchanged.
            sellItem = new RemoveItemButton("Bottle of Rice Wine", StorageType.Backpack)
            {
                SellPrice = 8,
                IsEnabled = SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Bottle of Rice Wine"),
                Text = "SELL THE BOTTLE OF RICE WINE FOR 8 LUNES",
                SellPriceCurrency = CurrencyTypes.Lunes
            };
            sellItem.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, sellItem);

            sellItem = new RemoveItemButton("Ivory Comb", StorageType.Backpack)
            {
                SellPrice = 10,
                IsEnabled = SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Ivory Comb"),
                Text = "SELL THE IVORY COMB FOR 10 LUNES",
                SellPriceCurrency = CurrencyTypes.Lunes
            };
            sellItem.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, sellItem);

            sellItem = new RemoveItemButton("Jewelled Knife", StorageType.Backpack)
            {
                SellPrice = 20,
                IsEnabled = SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Jewelled Knife"),
                Text = "SELL THE JEWELLED KNIFE FOR 20 LUNES",
                SellPriceCurrency = CurrencyTypes.Lunes
            };
            sellItem.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, sellItem);

            sellItem = new RemoveItemButton("Silver Signet Ring", StorageType.Backpack)
            {
                SellPrice = 24,
                IsEnabled = SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Silver Signet Ring"),
                Text = "SELL THE SILVER SIGNET RING FOR 24 LUNES",
                SellPriceCurrency = CurrencyTypes.Lunes
            };
            sellItem.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, sellItem);
        }

        /// <summary>
        /// Odd/even endurance loss with 4 and 2.
        /// </summary>
        public void ParseSection122(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(4, 2)
            {
                Text = "PICK A NUMBER"
            };
            oddEvenEnduranceLossButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++bottomPosition, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// A market with two meals followed by a plain random pick.
        /// </summary>
        public void ParseSection124(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            var saleItems = new List<Item>() {
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack)
            };
            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);

            // No bonuses are set, so this pick uses the button's defaults.
            var randomNumberButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER"
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++bottomPosition, randomNumberButton);
        }

        /// <summary>
        /// Same bandits as section 34, but with RoundsForNextSection set to 5.
        /// </summary>
        public void ParseSection128(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Cavalian Bandits", 40, 36, false, false, 5, 100, SectionPage.CurrentSection);
            fightButton.RoundsForNextSection = 5;
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// Confiscates backpack, weapon and special items; section 247 calls this method.
        /// </summary>
        public void ParseSection130(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsConfiscateItemsSection = true;
            // The three storage types decide which of the character's items
            // ConfiscateItems_Clicked takes; RetrieveConfiscatedItems_Clicked is the handler that
            // gives items back.
            var confiscateItemsButton = new ConfiscateItemsButton(new List<StorageType> { StorageType.Backpack, StorageType.Weapon, StorageType.Special })
            {
                Text = "CONFISCATE ITEMS"
            };
            confiscateItemsButton.Clicked += SectionPage.ConfiscateItems_Clicked;
            sectionArea.Children.Insert(++bottomPosition, confiscateItemsButton);
        }

        /// <summary>
        /// Retrieval of confiscated items, then restoring 3 endurance.
        /// </summary>
        public void ParseSection131(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            var retrieveConfiscatedItemsButton = new ButtonWithPadding
            {
                Text = "RETRIEVE CONFISCATED ITEMS"
            };
            retrieveConfiscatedItemsButton.Clicked += SectionPage.RetrieveConfiscatedItems_Clicked;
            sectionArea.Children.Insert(++bottomPosition, retrieveConfiscatedItemsButton);

            var restoreEnduranceButton = new RestoreEnduranceButton(3)
            {
                Text = "RESTORE 3 ENDURANCE"
            };
            restoreEnduranceButton.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, restoreEnduranceButton);
        }

        /// <summary>
        /// Adds 30 Rens, opens a market and then offers a meal, in that order on screen.
        /// </summary>
        public void ParseSection132(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            var changeGoldButton = new ChangeGoldButton(30, new List<CurrencyTypes> { CurrencyTypes.Rens });
            changeGoldButton.Text = "ADD 30 RENS";
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++bottomPosition, changeGoldButton);

            // The Tehda Key has Size 0 and a description, and ParseSection180 checks for it by
            // name in SpecialItemsObs.
            List<Item> saleItems = new List<Item>() {
                new Item("Spear", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Spear },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Meal", StorageType.Backpack),
                new Item("Tehda Key", StorageType.Special) { Description = "This key is the property of the Tehda Stables"  , Size = 0}
            };

            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);

            // The meal button is inserted last, after the market.
            SectionPage.IsMealSection = true;
            var mealButton = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };
            mealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++bottomPosition, mealButton);
        }

        /// <summary>
        /// A market under a true flag, including a Tehda Key built the same way as in section 132.
        /// </summary>
        public void ParseSection145(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            List<Item> saleItems = new List<Item>() {
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Blanket", StorageType.Backpack),
                new Item("Tinderbox", StorageType.Backpack),
                new Item("Tehda Key", StorageType.Special) { Description = "This key is the property of the Tehda Stables"  , Size = 0}
            };

            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Reuses section 39.
        /// </summary>
        public void ParseSection150(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection39(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Like section 52 but with a fee of 10; the return value of CreateSpecialSection is
        /// ignored because no button is inserted.
        /// </summary>
        public void ParseSection155(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, true });

            var canPayInCurrenceis = CurrencyHelper.CanPayInCurrenciesString(SectionPage.Character, 10, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Lunes });

            // The first next-section button must exist, or ElementAt throws.
            var nextSectionButton = SectionPage.NextSectionButtons.ElementAt(0);
            nextSectionButton.IsEnabled = canPayInCurrenceis.Count > 0;
            nextSectionButton.CanPayInCurrencies = canPayInCurrenceis;
            nextSectionButton.GoldToPay = 10;
        }

        /// <summary>
        /// A fight using the eight-argument overload.
        /// </summary>
        public void ParseSection159(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Sadanzo's knights", 45, 38, false, false, 5, 100, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// A priced shop that accepts Gold Crowns or Lunes.
        /// </summary>
        public void ParseSection166(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            // Every entry except the potion has Price set; the ten meals are separate objects at 1
            // each.
            var saleItems = new List<Item>() {
                new Item("Rope", StorageType.Backpack) { Price = 2 },
                new Item("Lantern", StorageType.Backpack) { Price = 2 },
                Item.CreateCombatSkillPotion(3, "Potion of Alether"),
                new Item("Quarterstaff", StorageType.Weapon, ItemStatus.Equip) { Price = 5, WeaponType = WeaponType.Quarterstaff },
                new Item("Bow", StorageType.Weapon) { Price = 8, WeaponType = WeaponType.Bow },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 },
                new Item("Meal", StorageType.Backpack) { Price = 1 }
            };

            // The second argument is a list of two ints, 50 and 1, passed to MarketButton as they
            // are.
            var buyItemsButton = new MarketButton(saleItems, new List<int> { 50, 1 });
            buyItemsButton.Text = "BUY ITEMS";
            // UsableCurrencies limits payment here to Gold Crowns and Lunes.
            buyItemsButton.UsableCurrencies = new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Lunes };
            buyItemsButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, buyItemsButton);
        }

        /// <summary>
        /// A market with two meals under two true flags.
        /// </summary>
        public void ParseSection171(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true, true });

            List<Item> saleItems = new List<Item>() {
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack)
            };
            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// A random pick that can change endurance on the low side, with a bonus of 2 for
        /// GrandHuntmastery.
        /// </summary>
        public void ParseSection175(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            var randomNumberButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                EndLowValue = 15,
                EndLowChange = 1,
                IsRandomEndurance = true,
                Disciplines = new List<Disciplines> { Disciplines.GrandHuntmastery },
                DisciplineBonuses = new List<int> { 2 }
            };
            randomNumberButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++bottomPosition, randomNumberButton);
        }


        /// <summary>
        /// Three flags: Kai Alchemy, holding a Rope in the backpack, and a last one that is always
        /// true.
        /// </summary>
        public void ParseSection177(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var alchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            var ropeInStock = SectionPage.Character.BackpackObs.ToList().Exists(item => item.Name == "Rope");

            // More than one flag can be true at once, for example with both Kai Alchemy and a
            // Rope.
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { alchemy, ropeInStock, true });
        }

        /// <summary>
        /// A riddle with the number 75; the hint names its second digit, 5.
        /// </summary>
        public void ParseSection178(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            var riddleButton = new RiddleButton(System.Web.HttpUtility.HtmlDecode(nodesFromPage.ElementAt(2).InnerText), 75)
            {
                Hint = "The second number is 5",
                Text = "ANSWER THE QUESTION"
            };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++bottomPosition, riddleButton);
        }

        /// <summary>
        /// Flags follow whether the special items include the Tehda Key.
        /// </summary>
        public void ParseSection180(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var inStock = SectionPage.Character.SpecialItemsObs.ToList().Exists(item => item.Name == "Tehda Key");
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { inStock, !inStock });
        }

        /// <summary>
        /// Reuses the ticket button of section 65.
        /// </summary>
        public void ParseSection181(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection65(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Adds the Stone Dagger as a special item without setting Size.
        /// </summary>
        public void ParseSection185(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            var itemButton = new ItemButton(new Item("Stone Dagger", StorageType.Special));
            itemButton.Text = "TAKE THE STONE DAGGER";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, itemButton);
        }

        /// <summary>
        /// Costs 3 endurance, then opens a market of three healing potions.
        /// </summary>
        public void ParseSection195(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(3)
            {
                Text = "LOSE 3 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);

            List<Item> saleItems = new List<Item>() {
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4)
            };
            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Reuses the random pick of section 66, including the Dagger bonus.
        /// </summary>
        public void ParseSection197(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection66(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Reuses section 112, so the 2 Gold Crowns are charged here as well.
        /// </summary>
        public void ParseSection209(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection112(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Reuses section 39.
        /// </summary>
        public void ParseSection211(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection39(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Costs 2 endurance, erases half the coins, then asks for one special item, one weapon and
        /// up to two backpack items.
        /// </summary>
        public void ParseSection212(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(2)
            {
                Text = "LOSE 2 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);

            // Coins are erased when the section is built, not on a click, and again on every call.
            SectionPage.Character.EraseHalfCoins();

            // This list is taken from all of Items, apart from confiscated ones,
            // so it also holds weapons and backpack items. The removal dialog filters them by the
            // counts per storage type.
            var itemsToRemove = SectionPage.Character.Items.ToList().Where(i => i.IsConfiscated != true).ToList();
            // Used only to cap the backpack count; it applies the same confiscation filter as the
            // full list.
            var backpackItemsToRemove = SectionPage.Character.BackpackObs.ToList().Where(i => i.IsConfiscated != true).ToList();

            // The full list includes backpack items, so the button appears whenever any item at
            // all is left that has not been confiscated.
            if (itemsToRemove.Count > 0)
            {
                SectionPage.IsItemRemovalSection = true;

                // Special and Weapon ask for 1 each, while Backpack is capped: 5 backpack items
                // ask for 2, a single one asks for 1, and none asks for 0.
                var itemRemovalButton = new ItemRemovalButton(itemsToRemove, new Dictionary<StorageType, int>
                {
                    { StorageType.Special, 1 },
                    { StorageType.Weapon, 1 },
                    { StorageType.Backpack, backpackItemsToRemove.Count >= 2 ? 2 : backpackItemsToRemove.Count }
                })
                {
                    Text = "CHOOSE 1 SPECIAL ITEM, 1 WEAPON AND 2 BACKPACK ITEMS"
                };
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                // RemoveAllAmounts is set after the handler is attached but before the button is
                // inserted.
                itemRemovalButton.RemoveAllAmounts = true;
                sectionArea.Children.Insert(++bottomPosition, itemRemovalButton);
            }
        }

        /// <summary>
        /// A fight against the same guard as in section 107, but enabled from the start and with
        /// evasionLength 0.
        /// </summary>
        public void ParseSection216(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Tehda Stables Guard", 24, 24, sectionNumber: SectionPage.CurrentSection, evasionLength: 0);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// A fight using the six-argument overload with both booleans true; section 244 calls this
        /// method.
        /// </summary>
        public void ParseSection217(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Sadanzo's sorcerous blades", 40, 20, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// A plain button whose work is done entirely by DeleteSecondBackpackItem_Clicked on the
        /// page.
        /// </summary>
        public void ParseSection224(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsDeleteBackpackItemSection = true;
            var deleteBackpackItemButton = new ButtonWithPadding
            {
                Text = "REMOVE SECOND BACKPACK ITEM"
            };
            deleteBackpackItemButton.Clicked += SectionPage.DeleteSecondBackpackItem_Clicked;
            sectionArea.Children.Insert(++bottomPosition, deleteBackpackItemButton);
        }

        /// <summary>
        /// If a Rope is in the backpack, the player must erase it; otherwise the single flag is
        /// true.
        /// </summary>
        public void ParseSection231(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var ropeInStock = SectionPage.Character.BackpackObs.ToList().Exists(item => item.Name == "Rope");

            // The flag is the negation of ropeInStock, so it is set exactly when no removal button
            // is added.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { !ropeInStock });

            if (ropeInStock)
            {
                SectionPage.IsItemRemovalSection = true;
                var removeRopeButton = new RemoveItemButton("Rope", StorageType.Backpack)
                {
                    Text = "ERASE THE ROPE"
                };
                removeRopeButton.Clicked += SectionPage.RemoveItemClicked;
                sectionArea.Children.Insert(++bottomPosition, removeRopeButton);
            }
        }

        /// <summary>
        /// If a Dagger is carried it must be erased; the next choice then depends on Kai Alchemy.
        /// </summary>
        public void ParseSection233(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var daggerInStock = SectionPage.Character.WeaponsObs.ToList().Exists(item => item.Name == "Dagger");
            var alchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);

            // Without a Dagger the flags split on Kai Alchemy; with a Dagger both are false. The
            // single & gives the same result as && here, since both sides are plain bools.
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { (!daggerInStock) & alchemy, (!daggerInStock) && !alchemy });

            if (daggerInStock)
            {
                SectionPage.IsItemRemovalSection = true;
                var removeDaggerButton = new RemoveItemButton("Dagger", StorageType.Weapon)
                {
                    Text = "ERASE THE DAGGER"
                };
                removeDaggerButton.Clicked += SectionPage.RemoveItemClicked;
                sectionArea.Children.Insert(++bottomPosition, removeDaggerButton);

                // SecondEnabledState on the first two next-section buttons repeats the same Kai
                // Alchemy split; ElementAt(1) needs at least two such buttons.
                SectionPage.NextSectionButtons.ElementAt(0).SecondEnabledState = alchemy;
                SectionPage.NextSectionButtons.ElementAt(1).SecondEnabledState = !alchemy;
            }
        }

        /// <summary>
        /// Odd/even endurance loss with 3 and 5.
        /// </summary>
        public void ParseSection239(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(3, 5)
            {
                Text = "PICK A NUMBER"
            };
            oddEvenEnduranceLossButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++bottomPosition, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// Reuses the fight of section 217.
        /// </summary>
        public void ParseSection244(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection217(nodesFromPage, sectionArea);
        }
        /// <summary>
        /// Adds 20 Rens, then opens a market with a dagger and a potion.
        /// </summary>
        public void ParseSection246(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            var changeGoldButton = new ChangeGoldButton(20, new List<CurrencyTypes> { CurrencyTypes.Rens });
            changeGoldButton.Text = "ADD 20 RENS";
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++bottomPosition, changeGoldButton);


            var marketButton = new MarketButton(new List<Item>() {
                    new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                    Item.CreateHealingPotion(0, "Potion of Laumspur", 4)
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Reuses the confiscation of section 130.
        /// </summary>
        public void ParseSection247(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection130(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Reuses the scroll check of section 118.
        /// </summary>
        public void ParseSection250(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection118(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// A fight using the eight-argument overload with the values 47 and 50.
        /// </summary>
        public void ParseSection254(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Robber Knights of Voshno", 47, 50, false, false, 5, 100, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// Costs 2 endurance, then offers a meal.
        /// </summary>
        public void ParseSection255(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(2)
            {
                Text = "LOSE 2 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            var mealButton = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };
            mealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++bottomPosition, mealButton);
        }

        /// <summary>
        /// A market with a single meal.
        /// </summary>
        public void ParseSection259(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            List<Item> saleItems = new List<Item>() {
                new Item("Meal", StorageType.Backpack)
            };

            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Sets up two next-section choices, one paid in Rens and one in Gold Crowns, both at 2.
        /// </summary>
        public void ParseSection266(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            // Worked out before rendering, and checks Rens only.
            var canPayInCurrenceis = CurrencyHelper.CanPayInCurrenciesString(SectionPage.Character, 2, new List<CurrencyTypes> { CurrencyTypes.Rens });

            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true, false });

            // The second choice is enabled only when 2 can be paid in Rens, and it carries that
            // currency list for the charge.
            var nextSectionButton = SectionPage.NextSectionButtons.ElementAt(1);
            nextSectionButton.IsEnabled = canPayInCurrenceis.Count > 0;
            nextSectionButton.CanPayInCurrencies = canPayInCurrenceis;
            nextSectionButton.GoldToPay = 2;

            nextSectionButton = SectionPage.NextSectionButtons.ElementAt(0);
            // Enabled when Rens cannot pay or at least 2 Gold Crowns are held: with no Rens and 0
            // crowns it is still enabled, but if Rens can pay and the character has only 1 crown
            // it is disabled.
            nextSectionButton.IsEnabled = canPayInCurrenceis.Count == 0 || SectionPage.Character.GoldCrowns >= 2;
            // No CanPayInCurrencies list is set on this choice, only the amount.
            nextSectionButton.GoldToPay = 2;
        }

        /// <summary>
        /// Flags follow whether a Golden Hunting Horn is held anywhere in Items.
        /// </summary>
        public void ParseSection277(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var hornInStock = SectionPage.Character.Items.ToList().Exists(item => item.Name == "Golden Hunting Horn");
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { hornInStock, !hornInStock });
        }

        /// <summary>
        /// Same bandits as section 34, but with RoundsForNextSection set to 4.
        /// </summary>
        public void ParseSection284(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Cavalian Bandits", 40, 36, false, false, 5, 100, SectionPage.CurrentSection);
            fightButton.RoundsForNextSection = 4;
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            sectionArea.Children.Insert(++bottomPosition, fightButton);
        }

        /// <summary>
        /// A market with three named backpack items, among them Sadanzo's Seal, which section 44
        /// checks for.
        /// </summary>
        public void ParseSection288(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            List<Item> saleItems = new List<Item>() {
                new Item("Golden Hunting Horn", StorageType.Backpack),
                new Item("Jewelled Tankard", StorageType.Backpack) ,
                new Item("Sadanzo's Seal", StorageType.Backpack)
            };

            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Reuses the scroll check of section 118.
        /// </summary>
        public void ParseSection293(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection118(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Reuses section 10's fight unchanged.
        /// </summary>
        public void ParseSection301(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection10(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// A riddle with the number 211; the hint names its first two digits, 21.
        /// </summary>
        public void ParseSection306(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            var riddleButton = new RiddleButton(System.Web.HttpUtility.HtmlDecode(nodesFromPage.ElementAt(2).InnerText), 211)
            {
                Hint = "The first two numbers are 21",
                Text = "ANSWER THE QUESTION"
            };
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++bottomPosition, riddleButton);
        }

        /// <summary>
        /// Reuses the ticket button of section 65.
        /// </summary>
        public void ParseSection309(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection65(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Reuses the potion market of section 64.
        /// </summary>
        public void ParseSection310(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection64(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// An odd/even endurance loss whose values drop when Kai Screen is active.
        /// </summary>
        public void ParseSection314(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var kaiScreen = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiScreen);

            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            // Kai Screen lowers both values by 2: without it the button gets 4 and 7, with it 2
            // and 5.
            var oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(kaiScreen ? 2 : 4, kaiScreen ? 5 : 7)
            {
                Text = "PICK A NUMBER"
            };
            oddEvenEnduranceLossButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++bottomPosition, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// Reuses the ticket button of section 65.
        /// </summary>
        public void ParseSection320(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            ParseSection65(nodesFromPage, sectionArea);
        }

        /// <summary>
        /// Like section 39 but sells 3 Arrows instead of 6, with no Spear or Axe.
        /// </summary>
        public void ParseSection324(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { true });

            var retrieveConfiscatedItemsButton = new ButtonWithPadding
            {
                Text = "RETRIEVE CONFISCATED ITEMS"
            };
            retrieveConfiscatedItemsButton.Clicked += SectionPage.RetrieveConfiscatedItems_Clicked;
            sectionArea.Children.Insert(++bottomPosition, retrieveConfiscatedItemsButton);

            List<Item> saleItems = new List<Item>() {
                new Item("Bow", StorageType.Weapon) { WeaponType = WeaponType.Bow },
                new Item("3 Arrows", StorageType.Special),
                new Item("Meal", StorageType.Backpack)
            };

            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);
        }

        /// <summary>
        /// Adds 30 Rens, opens a market of six items, then offers a meal.
        /// </summary>
        public void ParseSection325(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            var changeGoldButton = new ChangeGoldButton(30, new List<CurrencyTypes> { CurrencyTypes.Rens });
            changeGoldButton.Text = "ADD 30 RENS";
            changeGoldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++bottomPosition, changeGoldButton);

            List<Item> saleItems = new List<Item>() {
                new Item("Spear", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Spear },
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword },
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Bottle of Rice Wine", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Ivory Comb", StorageType.Backpack)
            };

            var marketButton = new MarketButton(saleItems);
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++bottomPosition, marketButton);

            SectionPage.IsMealSection = true;
            var mealButton = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };
            mealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++bottomPosition, mealButton);
        }

        /// <summary>
        /// Restores 3 endurance, then offers a meal.
        /// </summary>
        public void ParseSection329(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            var restoreEnduranceButton = new RestoreEnduranceButton(3)
            {
                Text = "RESTORE 3 ENDURANCE"
            };
            restoreEnduranceButton.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, restoreEnduranceButton);

            SectionPage.IsMealSection = true;
            var mealButton = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };
            mealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++bottomPosition, mealButton);
        }

        /// <summary>
        /// Odd/even endurance loss with 3 and 1.
        /// </summary>
        public void ParseSection330(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {

            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(3, 1)
            {
                Text = "PICK A NUMBER"
            };
            oddEvenEnduranceLossButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++bottomPosition, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// Like section 3 but for backpack items only; the flag is set exactly when the backpack is
        /// empty and no button is added.
        /// </summary>
        public void ParseSection333(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var backpackObs = SectionPage.Character.BackpackObs.ToList();

            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { backpackObs.Count == 0 });

            if (backpackObs.Count > 0)
            {
                SectionPage.IsItemRemovalSection = true;
                var itemRemovalButton = new ItemRemovalButton(backpackObs, new Dictionary<StorageType, int> { { StorageType.Backpack, 1 } })
                {
                    Text = "CHOOSE 1 BACKPACK ITEM"
                };
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++bottomPosition, itemRemovalButton);
            }
        }

        /// <summary>
        /// Three flags: a combined Bardsmanship, Flute and mastery-level check, Kai Surge, and a
        /// last one that is always true.
        /// </summary>
        public void ParseSection335(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var kaiSurge = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiSurge);
            var bardsmanship = SectionPage.Character.HasActiveDiscipline(Disciplines.Bardsmanship);
            var flute = SectionPage.Character.BackpackObs.ToList().Exists(item => item.Name == "Flute");
            // An equality test, so only the exact level KaiGrandSentinel counts and any other
            // level fails the first flag.
            var grandSentinel = SectionPage.Character.KaiMasteryLevel == KaiMasteryLevels.KaiGrandSentinel;

            // The first flag needs all three conditions at once, with the Flute looked up by name
            // in the backpack only.
            SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { bardsmanship && flute && grandSentinel, kaiSurge, true });
        }

        /// <summary>
        /// Costs 1 endurance, with no other button.
        /// </summary>
        public void ParseSection344(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceButton = new LoseEnduranceButton(1)
            {
                Text = "LOSE 1 ENDURANCE"
            };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++bottomPosition, loseEnduranceButton);
        }

        /// <summary>
        /// Adds a single button that wipes all money through EraseAllMoney_Clicked, with the gold
        /// flag set on the page first.
        /// </summary>
        public void ParseSection346(IEnumerable<HtmlNode> nodesFromPage, StackLayout sectionArea)
        {
            var bottomPosition = SectionParser.CreateSpecialSection(nodesFromPage, sectionArea, new List<bool> { false });

            SectionPage.IsGoldSection = true;
            var eraseAllMoney = new ButtonWithPadding
            {
                Text = "ERASE ALL MONEY"
            };
            eraseAllMoney.Clicked += SectionPage.EraseAllMoney_Clicked;
            sectionArea.Children.Insert(++bottomPosition, eraseAllMoney);
        }
    }
}
