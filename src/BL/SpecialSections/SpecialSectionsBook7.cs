/*
 * Builds the interactive parts of individual book sections. Each ParseSectionN method first lets
 * SectionParser.CreateSpecialSection render the section's nodes, passing one bool per destination
 * choice. It then inserts buttons for payments, endurance loss, item changes, markets, fights,
 * riddles or random picks, and wires them to handlers on SectionPage. Several methods also set
 * flags on SectionPage or enable or pay-tag its NextSectionButtons. The character is read from
 * SectionPage when the object is constructed, and many sections are plain aliases that forward to
 * another ParseSection method or a shared helper with different amounts.
 */
using HtmlAgilityPack;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.UIL.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Xamarin.Forms;

namespace LoneWolf.Droid.BL.SpecialSections
{   
    /// <summary>
    /// Implements ISpecialSections for one book. It holds no state between sections other than the
    /// page, the parser, the captured character and the weapon bonus map.
    /// </summary>
    public class SpecialSectionsBook7 : ISpecialSections
    {
        public SectionPage SectionPage { get; set; }
        /// <summary>
        /// Captured once in the constructor from SectionPage.Character. Assigning a new SectionPage
        /// later does not update it, although some methods read SectionPage.Character directly
        /// instead.
        /// </summary>
        private readonly Character _character;
        public SectionParser SectionParser { get; set; }
        /// <summary>
        /// Maps each FightType to a set of ints. Filled once per instance by GetKaiWeaponBonuses.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// The getter builds a new 10x10 array on every access, so a caller that writes into the
        /// result does not change what the next caller receives.
        /// </summary>
        public static int[,] RandomNumberTable
        {
            get
            {
                return new int[10, 10]{ { 1, 3, 9, 3, 2, 7, 5, 0, 2, 5 },
                { 5, 6, 2, 5, 1, 3, 8, 4, 3, 5 },
                { 7, 6, 7, 8, 1, 4, 3, 1, 4, 5 },
                { 4, 0, 8, 7, 3, 0, 8, 7, 2, 5 },
                { 7, 4, 0, 0, 9, 6, 2, 0, 8, 1 },
                { 1, 6, 7, 9, 6, 9, 0, 3, 3, 9 },
                { 8, 9, 2, 8, 1, 3, 4, 9, 7, 1 },
                { 6, 3, 0, 7, 5, 0, 5, 4, 6, 6 },
                { 7, 2, 1, 4, 2, 9, 6, 4, 2, 6 },
                { 0, 9, 6, 4, 8, 2, 8, 5, 8, 3 } };
            }
        }

        public SpecialSectionsBook7(SectionPage sectionPage, SectionParser sectionParser)
        {
            SectionPage = sectionPage;
            SectionParser = sectionParser;
            KaiWeaponBonuses = GetKaiWeaponBonuses();
            // Must run after SectionPage is assigned above, since it dereferences that property.
            _character = SectionPage.Character;
        }

        /// <summary>
        /// Five FightType keys, each with its own HashSet. A value such as 126 appears under both
        /// Spear and Quarterstaff, so lookups must go by FightType rather than by the number alone.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            return new Dictionary<FightType, HashSet<int>>
            {
                { FightType.Spear, new HashSet<int>{ 126 } },
                { FightType.Quarterstaff, new HashSet<int>{ 126 , 270, 186, 37} },
                { FightType.Mace, new HashSet<int>{ 270 } },
                { FightType.Dagger, new HashSet<int>{ 97, 315, 297 } },
                { FightType.Warhammer, new HashSet<int>{ 97, 315 } },
            };
        }

        /// <summary>
        /// Used by sections 45 and 83. It adds an optional item-removal button and then a button
        /// that pays goldToPay Gold Crowns; for example, 3 produces a ChangeGoldButton of -3
        /// labelled "PAY 3 GOLD CROWNS".
        /// </summary>
        private void SpecialPaymentHelper(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea, int goldToPay)
        {
            // The single false entry is the one destination choice passed in, and it starts out
            // false. The returned index is the insertion point, and every later button uses
            // ++index so the buttons appear in the order they are added.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // Pools every weapon and every backpack item into one candidate list for the removal
            // button.
            List<Item> itemToDestroy = new List<Item>();
            if (_character.WeaponsObs.Count >= 1)
            {
                itemToDestroy.AddRange(_character.WeaponsObs);
            }
            if (_character.BackpackObs.Count >= 1)
            {
                itemToDestroy.AddRange(_character.BackpackObs);
            }

            // With an empty weapon list and an empty backpack, no removal button is added and
            // IsItemRemovalSection stays unchanged; the gold button is still added.
            if (itemToDestroy.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;
                // The limits allow one Backpack item and one Weapon, and RemoveAllAmounts is set
                // on the button.
                ItemRemovalButton removeItem = new ItemRemovalButton(itemToDestroy, new Dictionary<StorageType, int> { { StorageType.Backpack, 1 }, { StorageType.Weapon, 1 } }) { RemoveAllAmounts = true, Text = "REMOVE ITEMS" };
                removeItem.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++index, removeItem);
            }

            SectionPage.IsGoldSection = true;

            // The amount is negated so that ChangeGold_Clicked receives a deduction, restricted to
            // Gold Crowns.
            var goldButton = new ChangeGoldButton(-1 * goldToPay, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns }) { Text = string.Format("PAY {0} GOLD CROWNS", goldToPay) };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++index, goldButton);
        }

        /// <summary>
        /// Shared by sections 46, 122, 248 and 323. It always adds a LoseEnduranceButton for
        /// enduranceLoss, and lowers the Kai Weapon's ChangeCS by combatSkillLoss only when the
        /// character has a Kai Weapon.
        /// </summary>
        public void KaiWeaponReductionHelper(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea, int enduranceLoss, int combatSkillLoss)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            
            // Lose Endurance
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton enduranceButton = new LoseEnduranceButton(enduranceLoss);
            enduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++index, enduranceButton);

            // Reduce Kai Weapon Bonus
            Item kaiWeapon = _character.KaiWeapon;
            // Without a Kai Weapon only the endurance button is produced.
            if (kaiWeapon != null)
            {
                // The equipped state is checked by reference before anything changes, so the
                // weapon can be put back in the same state afterwards.
                bool isEquipped = _character.EquippedWeapon == kaiWeapon;
                if (isEquipped)
                {
                    // The weapon is taken off before its ChangeCS is modified and equipped again
                    // afterwards, so the change happens while it is not the equipped weapon.
                    _character.UnequipWeapon();
                }
                // The change runs immediately on every call, not on a click. For example, section
                // 46 passes 2, so a ChangeCS of 3 becomes 1. Calling it again lowers the value
                // again and appends the sentence to Description again.
                kaiWeapon.ChangeCS -= combatSkillLoss;
                kaiWeapon.Description += " The damage to your Kai Weapon from the Claw of Naar has caused a permanent reduction " +
                    string.Format("of {0} points to its COMBAT SKILL bonus.", combatSkillLoss);

                if(isEquipped)
                {
                    _character.EquipWeapon(kaiWeapon);
                }

                // Persists the lowered bonus and the extended description.
                kaiWeapon.UpdateInDatabase();
            }
        }

        /// <summary>
        /// Shared by sections 2, 181, 258 and 343. Both destinations start disabled, and exactly
        /// one is then enabled depending on whether goldAmount can be paid in Gold Crowns or Rens.
        /// </summary>
        public void PaymentHelper(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea, int goldAmount)
        {
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // Returns the currency names that can cover goldAmount. An empty result means neither
            // Gold Crowns nor Rens suffices.
            var canPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(_character, goldAmount, new List<CurrencyTypes>{CurrencyTypes.GoldCrowns, CurrencyTypes.Rens});
            // Set the next section buttons 
            if (canPayInCurrencies.Count != 0)
            {
                // Destination 0 is the paying route. It records the amount and the currencies
                // allowed, so the payment can be made when it is followed.
                var hasEnough = SectionPage.NextSectionButtons[0];
                hasEnough.IsEnabled = true;
                hasEnough.GoldToPay = goldAmount;
                hasEnough.CanPayInCurrencies = canPayInCurrencies;
            }
            else
            {
                // Destination 1 is the fallback route and carries no payment.
                var notEnough = SectionPage.NextSectionButtons[1];
                notEnough.IsEnabled = true;
            }
        }

        public void ParseSection2(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Costs 15.
            PaymentHelper(enumerable, sectionArea, 15);
        }

        public void ParseSection9(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Also reached from section 48. It adds a 2-point endurance loss and then a button
            // that erases the whole backpack.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // Lose Endurance
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton enduranceButton = new LoseEnduranceButton(2);
            enduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++index, enduranceButton);

            // Delete Backpack items
            SectionPage.IsItemRemovalSection = true;
            ButtonWithPadding removeItemButton = new ButtonWithPadding { Text = "ERASE EVERYTHING IN YOUR BACKPACK" };
            removeItemButton.Clicked += SectionPage.EraseEverythingBackpack_Clicked;
            sectionArea.Children.Insert(++index, removeItemButton);
        }

        public void ParseSection15(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The second destination starts enabled; the first is enabled only below when at least
            // one Gold Crown is held.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, true });

            if (_character.GoldCrowns >= 1)
            {
                var hasEnough = SectionPage.NextSectionButtons[0];
                hasEnough.IsEnabled = true;
                hasEnough.GoldToPay = 1;
                // Restricted to Gold Crowns, so Rens cannot pay this 1-crown cost.
                hasEnough.CanPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(_character, 1, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns });
            }
        }

        public void ParseSection31(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Adds a 2-point endurance loss followed by a meal button, in that order.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // Lose Endurance
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton enduranceButton = new LoseEnduranceButton(2);
            enduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++index, enduranceButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMealButton = new ButtonWithPadding { Text = "EAT A MEAL" };
            eatMealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++index, eatMealButton);
        }

        public void ParseSection37(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });
            SectionPage.IsFightSection = true;
            // The fight ends on RoundsFight_Clicked after RoundsForNextSection rounds, here 5. The
            // button is stored on SectionPage so the page can reach it later.
            var fightButton = new FightButton("Bhanarian Roughriders", 38, 41, SectionPage.CurrentSection) { RoundsForNextSection = 5 };
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;
            SectionPage.FightButton = fightButton;
            sectionArea.Children.Insert(++index, fightButton);
        }

        public void ParseSection45(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Charges 3 Gold Crowns.
            SpecialPaymentHelper(enumerable, sectionArea, 3);
        }

        public void ParseSection46(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Costs 2 endurance and 2 points of Kai Weapon bonus; section 323 forwards here as
            // well.
            KaiWeaponReductionHelper(enumerable, sectionArea, 2, 2);
        }

        public void ParseSection48(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Identical to section 9.
            ParseSection9(enumerable, sectionArea);
        }

        public void ParseSection52(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Adds a 2-point endurance loss, then a button handled by
            // DeleteSecondBackpackItem_Clicked under the IsDeleteBackpackItemSection flag.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            // Lose Endurance
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton enduranceButton = new LoseEnduranceButton(2);
            enduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++index, enduranceButton);

            // Delete Backpack items
            SectionPage.IsDeleteBackpackItemSection = true;
            ButtonWithPadding eraseItemButton = new ButtonWithPadding { Text = "REMOVE SECOND BACKPACK ITEM" };
            eraseItemButton.Clicked += SectionPage.DeleteSecondBackpackItem_Clicked;
            sectionArea.Children.Insert(++index, eraseItemButton);
        }

        public void ParseSection54(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // GrandWeaponmastery adds 5 to the random pick.
            RandomNumberButton button = new RandomNumberButton { Disciplines = new List<Disciplines> { Disciplines.GrandWeaponmastery },
                DisciplineBonuses = new List<int> { 5 } };

            button.Clicked += SectionPage.RandomClicked;

            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection63(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            // Combines an AnimalMastery bonus of 1 with random-endurance settings. The high value
            // 20 is paired with a change of +1 and the low value 10 with -1.
            RandomNumberButton button = new RandomNumberButton
            {
                Disciplines = new List<Disciplines> { Disciplines.AnimalMastery },
                DisciplineBonuses = new List<int> { 1 },
                EndHighValue = 20,
                EndHighChange = 1,
                EndLowValue = 10,
                EndLowChange = -1,
                IsRandomEndurance = true
            };

            button.Clicked += SectionPage.RandomClicked;

            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection64(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Identical to section 293.
            ParseSection293(enumerable, sectionArea);
        }

        public void ParseSection72(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // ToList copies the backpack into a separate list. This snapshot is taken before the
            // Claw of Naar is removed, and its count decides the rest of the method.
            var backpackItems = SectionPage.Character.BackpackObs.ToList();

            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // Runs immediately while the section is parsed, not on a click.
            _character.RemoveItem("Claw of Naar");

            // Items must be removed before the random number can be picked
            if (backpackItems.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;
                // Caps the number to choose at 3. For example, 5 backpack items give 3 and 2 items
                // give 2.
                int amount = backpackItems.Count > 3 ? 3 : backpackItems.Count;
                ItemRemovalButton itemRemovalButton = new ItemRemovalButton(backpackItems, new Dictionary<StorageType, int> { { StorageType.Backpack, amount } }) { Text = string.Format("CHOOSE {0} BACKPACK ITEM(S)", amount) };
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++index, itemRemovalButton);
            }

            // Starts disabled whenever a removal button was added, and enabled only for an empty
            // backpack. It is stored on SectionPage so the page holds a reference to it.
            RandomNumberButton button = new RandomNumberButton { IsEnabled = backpackItems.Count == 0 };
            button.Clicked += SectionPage.RandomClicked;
            SectionPage.IsRandomSection = true;
            SectionPage.RandomNumberButton = button;
            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection76(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // One destination, already enabled, so the market is optional.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // Open market
            var button = new MarketButton(new List<Item> {
                new Item("Poghlam", StorageType.Backpack),
                new Item("Red Key", StorageType.Backpack),
            });
            button.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection80(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The market offers weapons, backpack goods and a Special talisman. A separate button
            // then adds 50 Rens.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // Open market
            var button = new MarketButton(new List<Item> {
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger},
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword},
                new Item("Spear", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Spear},
                new Item("Mirror", StorageType.Backpack),
                new Item("Rope", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Comb", StorageType.Backpack),
                new Item("Gold Talisman", StorageType.Special) { Description = "A gleaming talisman that is engraved with the tiger’s-head emblem of Autarch Sejanoz. It is strung upon a braided cord."},
            });
            button.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++index, button);
            // Gold Button
            var goldButton = new ChangeGoldButton(50, new List<CurrencyTypes> { CurrencyTypes.Rens }) { Text = "ADD 50 RENS" };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++index, goldButton);
        }

        public void ParseSection83(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            SpecialPaymentHelper(enumerable, sectionArea, 4);
        }

        public void ParseSection86(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool hasRedKey = SectionPage.Character.HasItem("Red Key");
            // Exactly one of the two destinations is enabled, depending on whether the character
            // holds an item named "Red Key".
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasRedKey, !hasRedKey});
        }

        public void ParseSection103(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Also reached from section 228. Both destinations start false; the market is marked
            // CanReturn = false, and the Herbmastery check sets SecondEnabledState on the two
            // destinations.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            // Open market
            var button = new MarketButton(new List<Item> {
                new Item("Siyenese Compass", StorageType.Special){ CanBeDropped = false },
                Item.CreateClawOfNaar(),
            }) { CanReturn = false };
            button.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++index, button);
            bool hasHerbmastery = _character.HasActiveDiscipline(Disciplines.Herbmastery);
            // SecondEnabledState is set to opposite values, so only one destination can reach it:
            // the first with Herbmastery active, the second without.
            SectionPage.NextSectionButtons[0].SecondEnabledState = hasHerbmastery;
            SectionPage.NextSectionButtons[1].SecondEnabledState = !hasHerbmastery;
        }

        public void ParseSection106(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton enduranceButton = new LoseEnduranceButton(2);
            enduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++index, enduranceButton);

            Item kaiWeapon = _character.KaiWeapon;
            // True only for a Kai Weapon whose KaiWeaponType is Rock. Having no Kai Weapon counts
            // as false and routes to the second destination.
            bool useFirstDestination = kaiWeapon != null && kaiWeapon.KaiWeaponType == FightType.Rock;
            
            SectionPage.NextSectionButtons[0].SecondEnabledState = useFirstDestination;
            SectionPage.NextSectionButtons[1].SecondEnabledState = !useFirstDestination;
        }

        public void ParseSection117(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool hasPoghlam = SectionPage.Character.HasItem("Poghlam");
            // Exactly one destination is enabled, depending on whether "Poghlam" is held.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasPoghlam, !hasPoghlam });
        }

        public void ParseSection120(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            // The Tiger Ring is created with Size 0.
            ItemButton addTigerRing = new ItemButton(new Item("Tiger Ring", StorageType.Special) { Size = 0 }) { Text = "RECORD THE TIGER RING" };
            addTigerRing.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++index, addTigerRing);
        }

        public void ParseSection122(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Costs 4 endurance and 1 point of Kai Weapon bonus; section 248 forwards here.
            KaiWeaponReductionHelper(enumerable, sectionArea, 4, 1);
        }

        public void ParseSection130(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool hasEyeOfLhaz = _character.HasItem("Eye of Lhaz");
            bool hasAnimalmastery = _character.HasActiveDiscipline(Disciplines.AnimalMastery);
            // Holding the Eye of Lhaz or having AnimalMastery active is enough for the first
            // destination; otherwise only the second is enabled.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasEyeOfLhaz || hasAnimalmastery, !(hasEyeOfLhaz || hasAnimalmastery) });
        }

        public void ParseSection131(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton enduranceButton = new LoseEnduranceButton(2);
            enduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++index, enduranceButton);


            SectionPage.IsItemRemovalSection = true;
            // Adds a 2-point endurance loss, then a button handled by EraseHalfArrows_Clicked.
            ButtonWithPadding removeArrows = new ButtonWithPadding { Text = "ERASE HALF OF ALL THE ARROWS" };
            removeArrows.Clicked += SectionPage.EraseHalfArrows_Clicked;
            sectionArea.Children.Insert(++index, removeArrows);
        }

        public void ParseSection133(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The first destination is always enabled. The second is enabled only with at least 2
            // Gold Crowns and then carries a cost of 2.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, false });

            if (_character.GoldCrowns >= 2)
            {
                var hasEnough = SectionPage.NextSectionButtons[1];
                hasEnough.IsEnabled = true;
                hasEnough.GoldToPay = 2;
            }
        }

        public void ParseSection137(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Materialised once, so the same list is passed to the parser and indexed below
            // without enumerating the source again.
            List<HtmlNode> nodes = enumerable.ToList();
            int index = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool> { true });

            // The riddle text joins nodes 1 to 3, each HTML-decoded and followed by a newline. The
            // list must hold at least four nodes, or ElementAt throws. The expected answer is 246.
            var button = new RiddleButton(HttpUtility.HtmlDecode(nodes.ElementAt(1).InnerText) + Environment.NewLine +
                HttpUtility.HtmlDecode(nodes.ElementAt(2).InnerText) +
                Environment.NewLine + HttpUtility.HtmlDecode(nodes.ElementAt(3).InnerText) + Environment.NewLine,
                246) { Hint = "The second number is 4" };

            button.Text = "ANSWER THE QUESTION";
            button.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection159(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The third destination is always enabled. At most one of the first two is enabled,
            // depending on the currencies that can cover 2.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, true });

            var canPayInCurrencies = CurrencyHelper.CanPayInCurrenciesString(_character, 2, new List<CurrencyTypes>{CurrencyTypes.GoldCrowns, CurrencyTypes.Rens});
            var rens = EnumUtils.StringValueOf(CurrencyTypes.Rens);
            var gold = EnumUtils.StringValueOf(CurrencyTypes.GoldCrowns);

            // Rens take precedence. With enough of both currencies, only destination 0 is enabled,
            // and only Rens are allowed for it.
            if (canPayInCurrencies.Contains(rens))
            {
                var hasEnough = SectionPage.NextSectionButtons[0];
                hasEnough.IsEnabled = true;
                hasEnough.GoldToPay = 2;
                hasEnough.CanPayInCurrencies = new List<string> { rens };
            }
            else if (canPayInCurrencies.Contains(EnumUtils.StringValueOf(CurrencyTypes.GoldCrowns)))
            {
                var hasEnough = SectionPage.NextSectionButtons[1];
                hasEnough.IsEnabled = true;
                hasEnough.GoldToPay = 2;
                hasEnough.CanPayInCurrencies = new List<string> { gold };
            }
        }

        public void ParseSection176(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool hasKaiWeapon = _character.KaiWeapon != null;
            // The second destination is always enabled; the first is enabled only with a Kai
            // Weapon.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasKaiWeapon, true });
        }

        public void ParseSection181(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Costs 12, the same as section 258.
            PaymentHelper(enumerable, sectionArea, 12);
        }

        public void ParseSection205(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            // The description states that Klorva restores 6 ENDURANCE points.
            ItemButton addKlorva = new ItemButton(new Item("Klorva", StorageType.Backpack, ItemStatus.Use, 0, 6) { Description = "A powerful healing agent that is stronger than Laumspur. When swallowed after sustaining an injury, Klorva will restore 6 ENDURANCE points." }) { Text = "RECORD THE KLORVA" };
            addKlorva.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++index, addKlorva);
        }

        public void ParseSection207(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool hasTigerRing = SectionPage.Character.HasItem("Tiger Ring");
            bool hasGoldTalisman = SectionPage.Character.HasItem("Gold Talisman");
            // Each of the first two destinations follows its own item, so both can be enabled at
            // once. The third is enabled only when neither item is held.
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasTigerRing, hasGoldTalisman, !hasTigerRing && !hasGoldTalisman});
        }

        public void ParseSection226(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            List<HtmlNode> nodes = enumerable.ToList();
            // A list is needed because the riddle reads node 2, so at least three nodes must
            // exist. The expected answer is 12.
            int index = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool> { true });

            var button = new RiddleButton(HttpUtility.HtmlDecode(nodes.ElementAt(2).InnerText), 12) { Hint = "The three digits that opened the wall safe were 246" };

            button.Text = "ANSWER THE QUESTION";
            button.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection228(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Identical to section 103, including the compass and claw market and the Herbmastery
            // routing.
            ParseSection103(enumerable, sectionArea);
        }

        public void ParseSection237(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            // No discipline bonus here. It uses only the random-endurance settings, pairing a high
            // value of 25 with +1 and a low value of 15 with -1.
            RandomNumberButton button = new RandomNumberButton
            {
                Text = "PICK A NUMBER",
                EndHighValue= 25,
                EndHighChange = 1,
                EndLowValue = 15,
                EndLowChange = -1,
                IsRandomEndurance = true
            };

            button.Clicked += SectionPage.RandomClicked;

            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection246(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Both destinations start false, and this method enables neither.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            ItemButton claw = new ItemButton(Item.CreateClawOfNaar()) { Text = "RECORD THE CLAW OF NAAR" };
            claw.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++index, claw);
        }

        public void ParseSection248(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Forwards to section 122, so it costs 4 endurance and 1 Kai Weapon bonus point.
            ParseSection122(enumerable, sectionArea);
        }

        public void ParseSection258(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Costs 12, the same as section 181.
            PaymentHelper(enumerable, sectionArea, 12);
        }

        public void ParseSection293(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Also reached from section 64. Both destinations start false, and the pick is handled
            // by OddEvenRandom_Clicked rather than RandomClicked.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            var button = new ButtonWithPadding { Text = "PICK A NUMBER" };

            button.Clicked += SectionPage.OddEvenRandom_Clicked;

            sectionArea.Children.Insert(++index, button);
        }

        public void ParseSection305(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true});

            // combatSkillBoost is passed by name as 2, which matches the one-combat boost of 2
            // given in the description.
            ItemButton addOmaldro = new ItemButton(new Item("Omaldro", StorageType.Backpack, 
                combatSkillBoost: 2) { Description = "These berries contain a powerful stimulant " +
                "that can sharpen a man's reflexes, especially in combat. When swallowed, " +
                "Omaldro will boost your COMBAT SKILL by 2 points for the duration of one combat." }) { Text = "RECORD OMALDRO" };
            addOmaldro.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++index, addOmaldro);
        }

        public void ParseSection311(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // The market lists three identical Laumspur potions and three Meals. A separate button
            // then adds 100 Rens.
            int index = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // OPEN market
            var button = new MarketButton(new List<Item> {
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger},
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe},
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
                new Item("Bow", StorageType.Weapon) { WeaponType = WeaponType.Bow},
                new Item("Bar of Soap", StorageType.Backpack),
                new Item("5 Arrows", StorageType.Special),
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword},
            });
            button.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++index, button);
            // Gold Button
            var goldButton = new ChangeGoldButton(100, new List<CurrencyTypes> { CurrencyTypes.Rens }) { Text = "ADD 100 RENS" };
            goldButton.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++index, goldButton);
        }

        public void ParseSection323(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Forwards to section 46, so it costs 2 endurance and 2 Kai Weapon bonus points.
            ParseSection46(enumerable, sectionArea);
        }

        public void ParseSection343(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Costs 16.
            PaymentHelper(enumerable, sectionArea, 16);
        }
    }
}
