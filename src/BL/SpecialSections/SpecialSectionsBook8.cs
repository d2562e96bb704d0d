/*
 * Renders the interactive parts of special game sections. Each ParseSectionN method first has
 * SectionParser.CreateSpecialSection lay the section's HTML into the given StackLayout from a list
 * of boolean flags. It then often sets a mode flag on SectionPage and inserts a button, wired to a
 * SectionPage handler, at the index the parser returned. Flags come from the character's active
 * disciplines, Kai mastery level and carried items, read through _character or
 * SectionPage.Character. Several sections reuse another section's method unchanged, and
 * KaiWeaponBonuses is built once when the object is constructed.
 */
using HtmlAgilityPack;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.UIL.Pages;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LoneWolf.Droid.BL.SpecialSections
{
    /// <summary>
    /// All per-section state lives on SectionPage; the only state this class holds is the character
    /// captured at construction and the bonus map.
    /// </summary>
    public class SpecialSectionsBook8 : ISpecialSections
    {
        /// <summary>
        /// Assigned from SectionPage.Character in the constructor, so a later reassignment of
        /// SectionPage or of its Character is not seen here; ParseSection103 reads
        /// SectionPage.Character directly instead.
        /// </summary>
        private readonly Character _character;
        public SectionPage SectionPage { get; set; }
        public SectionParser SectionParser { get; set; }

        /// <summary>
        /// Keyed by fight type, each value a set of integers; the HashSet gives constant-time
        /// membership checks and drops duplicate entries.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// The property is expression-bodied, so every read allocates a fresh 10 by 10 array; a
        /// caller that changes an element changes only its own array, never a shared table. Every
        /// entry lies between 0 and 9.
        /// </summary>
        public static int[,] RandomNumberTable => new int[,] {
            { 4, 9, 3, 1, 6, 2, 4, 7, 8, 0 },
            { 1, 9, 0, 4, 7, 6, 8, 1, 2, 5 },
            { 9, 5, 3, 0, 7, 8, 4, 6, 1, 3 },
            { 6, 1, 7, 6, 9, 5, 0, 2, 4, 3 },
            { 1, 2, 9, 4, 7, 6, 0, 3, 5, 8 },
            { 2, 4, 3, 1, 8, 4, 7, 2, 0, 5 },
            { 7, 4, 6, 1, 9, 8, 3, 4, 1, 0 },
            { 4, 0, 1, 7, 8, 6, 9, 0, 3, 5 },
            { 8, 8, 4, 5, 2, 4, 9, 6, 1, 7 },
            { 8, 7, 3, 3, 3, 4, 1, 5, 6, 0 },
        };

        public SpecialSectionsBook8(SectionPage sectionPage, SectionParser sectionParser)
        {
            // SectionPage must be non-null here, because its Character is read two lines later.
            SectionPage = sectionPage;
            SectionParser = sectionParser;
            // GetKaiWeaponBonuses does not touch _character, so building it before _character is
            // assigned is harmless.
            KaiWeaponBonuses = GetKaiWeaponBonuses();
            _character = SectionPage.Character;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each FightType may appear only once here.
        /// Adding a second set for an existing type means merging its numbers into the existing
        /// HashSet.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            var bonuses = new Dictionary<FightType, HashSet<int>>();

            // Deliverance and OtherRealities hold equal contents but separate HashSet instances,
            // so editing one set leaves the other unchanged.
            bonuses.Add(FightType.Deliverance, new HashSet<int> { 76 });
            bonuses.Add(FightType.OtherRealities, new HashSet<int> { 76 });
            // S 5: a bonus against orcs in various books
            bonuses.Add(FightType.Orcs, new HashSet<int>
            {
                200
            });
            // S 4: a bonus againt servants of Helgedad in various books
            bonuses.Add(FightType.ServantsOfHelgedad, new HashSet<int>
            {
                17,
                262,
            });
            // S 3: a bonus against undead in various books
            bonuses.Add(FightType.Undead, new HashSet<int>
            {
                18,
                72,
                115,
                135,
                174,
                224,
                243,
                63,
                179,
                77,
                143,
                39,
                292,
                82,
                106
            });

            return bonuses;
        }

        public void ParseSection8(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // The returned index is pre-incremented before Insert, so the new button lands
            // directly after that position.
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false });
            // Set before the button exists, so the page is already in gold mode when the section
            // is shown.
            SectionPage.IsGoldSection = true;
            var b = new ButtonWithPadding
            {
                Text = "ERASE HALF OF YOUR COINS"
            };
            b.Clicked += SectionPage.EraseHalfCoins_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection12(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Section 128 calls this method unchanged, so any change here affects both sections.
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            var b = new ButtonWithPadding
            {
                Text = "RETRIEVE KAI WEAPON"
            };
            b.Clicked += SectionPage.RetrieveConfiscatedItems_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection34(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Sections 153 and 190 delegate here, so all three record the same Xi-die;
            // ParseSection248 later checks for that exact name.
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            // Size is set to 0 on this Special item.
            var specialItemButton = new ItemButton(new Item("Xi-die", StorageType.Special, null) { Size = 0 })
            {
                Text = "RECORD THE XI-DIE"
            };
            specialItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, specialItemButton);
        }

        public void ParseSection36(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var hasAlchemy = _character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            // The enum is cast to int, so the check compares its underlying value: mastery 5 or
            // higher.
            var hasHighKaiMastery = (int)_character.KaiMasteryLevel >= 5;
            SectionParser.CreateSpecialSection(
                sectionSpecialHtml,
                sectionArea,
                new List<bool> { hasAlchemy && hasHighKaiMastery, hasAlchemy && !hasHighKaiMastery, !hasAlchemy }
            );
        }

        public void ParseSection76(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false, false });
            // Marks the page as a fight section before the FightButton is inserted.
            SectionPage.IsFightSection = true;
            // EvasionLength is set to 1 on this fight; the opponent also takes the current section
            // number from SectionPage.CurrentSection.
            var fightButton = new FightButton("Yansi Trapdoor (magically sealed)", 50, 25, SectionPage.CurrentSection) { EvasionLength = 1 };
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, fightButton);
        }

        public void ParseSection87(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            // Both Laumspur potions are listed as separate Item instances, so the market holds two
            // of them.
            var marketButton = new MarketButton(new List<Item> {
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreatePotionOfGallowbrush(0),
                new Item("Ashexa Concentrate", StorageType.Backpack, ItemStatus.Use, 0, 6)
                {
                    Description = "A healing fungus. Will restore 6 ENDURANCE points."
                }
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, marketButton);
        }

        public void ParseSection102(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false });
            // Put the page into item-removal mode before the removal button is added.
            SectionPage.IsItemRemovalSection = true;
            var removeItemButton = new RemoveItemButton("Sabito Root", StorageType.Backpack) { Text = "ERASE THE SABITO ROOT" };
            removeItemButton.Clicked += SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, removeItemButton);
        }

        public void ParseSection103(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var hasElementalism = SectionPage.Character.HasActiveDiscipline(Disciplines.Elementalism);
            var hasAlchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);

            var hasMagi = SectionPage.Character.HasActiveDiscipline(Disciplines.MagiMagic);
            // A bow counts only if it is not confiscated, so a weapon taken away earlier does not
            // unlock the arrow option.
            var hasBow = SectionPage.Character.Items.Any(i => i.IsBow() && !i.IsConfiscated);
            var hasArrows = SectionPage.Character.Arrows != 0;
            // This threshold is 4, lower than the 5 used in ParseSection36.
            var hasHighKaiMastery = (int)SectionPage.Character.KaiMasteryLevel >= 4;
            // All four conditions must hold. Example: Magi Magic, a usable bow and mastery 4 but
            // zero arrows leaves this false.
            var hasMagiArrowShooting = hasMagi && hasBow && hasArrows && hasHighKaiMastery;

            SectionParser.CreateSpecialSection(
                sectionSpecialHtml,
                sectionArea,
                new List<bool> { hasElementalism, hasAlchemy, hasMagiArrowShooting, true }
            );

            // Depends on CreateSpecialSection having filled NextSectionButtons: ElementAt(0)
            // throws ArgumentOutOfRangeException on an empty sequence. The first button is then
            // flagged to use an arrow.
            SectionPage.NextSectionButtons.ElementAt(0).UseArrow = true;
        }

        public void ParseSection120(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false, false });
            SectionPage.IsItemRemovalSection = true;
            var removeItemButton = new RemoveItemButton("Potion of Klorva", StorageType.Backpack) { Text = "ERASE THE POTION OF KLORVA" };
            removeItemButton.Clicked += SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, removeItemButton);
        }

        public void ParseSection124(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            // Five Meals, five Rice Wines and ten "2 Arrows" entries, each its own Item priced at
            // 1.
            var menuMarketButton = new MarketButton(new List<Item>
            {
                new Item("Meal", StorageType.Backpack, null) { Price = 1 },
                new Item("Meal", StorageType.Backpack, null) { Price = 1 },
                new Item("Meal", StorageType.Backpack, null) { Price = 1 },
                new Item("Meal", StorageType.Backpack, null) { Price = 1 },
                new Item("Meal", StorageType.Backpack, null) { Price = 1 },
                new Item("Rice Wine", StorageType.Backpack, null) { Price = 1 },
                new Item("Rice Wine", StorageType.Backpack, null) { Price = 1 },
                new Item("Rice Wine", StorageType.Backpack, null) { Price = 1 },
                new Item("Rice Wine", StorageType.Backpack, null) { Price = 1 },
                new Item("Rice Wine", StorageType.Backpack, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 },
                new Item("2 Arrows", StorageType.Special, null) { Price = 1 }
            })
            {
                // This market accepts both Gold Crowns and Rens as payment.
                UsableCurrencies = new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }
            };
            menuMarketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, menuMarketButton);
        }

        public void ParseSection128(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Behaves exactly like section 12, including the flag list {true}.
            ParseSection12(sectionSpecialHtml, sectionArea);
        }

        public void ParseSection138(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false });
            SectionPage.IsLoseEnduranceSection = true;
            // Deliverance lowers the loss from 3 to 1; section 213 reuses this method.
            var b = new LoseEnduranceButton(_character.HasActiveDiscipline(Disciplines.Deliverance) ? 1 : 3);
            b.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection139(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            // Set before the button is inserted, so the page is in confiscation mode when the
            // section appears.
            SectionPage.IsConfiscateItemsSection = true;
            var b = new ButtonWithPadding
            {
                Text = "MARK KAI WEAPON AS LOST"
            };
            b.Clicked += SectionPage.ConfiscateKaiWeapon_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection153(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            ParseSection34(sectionSpecialHtml, sectionArea);
        }

        public void ParseSection168(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var hasAlchemy = _character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            // This check needs mastery 7 or higher, the highest threshold among these sections.
            var hasHighKaiMastery = (int)_character.KaiMasteryLevel >= 7;
            var hasNexus = _character.HasActiveDiscipline(Disciplines.GrandNexus);
            var hasSabitoRoot = _character.HasItem("Sabito Root");
            SectionParser.CreateSpecialSection(
                sectionSpecialHtml,
                sectionArea,
                new List<bool> { hasAlchemy && hasHighKaiMastery, hasNexus, hasSabitoRoot, !(hasAlchemy && hasHighKaiMastery) && !hasNexus && !hasSabitoRoot }
            );
        }

        public void ParseSection185(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            SectionPage.IsLoseEnduranceSection = true;
            // Deliverance lowers the loss from 4 to 2, with flags {true} rather than {false} as in
            // section 138.
            var b = new LoseEnduranceButton(_character.HasActiveDiscipline(Disciplines.Deliverance) ? 2 : 4);
            b.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection190(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            ParseSection34(sectionSpecialHtml, sectionArea);
        }

        public void ParseSection192(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            // The same list object is passed to every MarketButton created below.
            var marketItems = new List<Item>
            {
                Item.CreateHealingPotion(4, "Potion of Klorva", 6),
                new Item("Sabito Root", StorageType.Backpack, null)
                {
                    Description="Enables underwater breathing.",
                    Price = 4
                },
                new Item("Andui Flask", StorageType.Backpack, null) {
                    Description="Purifies any liquid placed in it.",
                    Price = 4
                }
            };
            var marketButton = new MarketButton(marketItems);
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++buttonLocationForInsertsInString, marketButton);
            // Every button added in this method is also recorded in Book8Section192Buttons on the
            // page.
            SectionPage.Book8Section192Buttons.Add(marketButton);

            // The bulk-gold button appears only with at least 10 Gold Crowns. Example: 9 crowns
            // skips it, and the next insert then sits right after the plain market button.
            if (_character.GoldCrowns >= 10)
            {
                var allItemsWithGoldButton = new MarketButton(marketItems)
                {
                    Text = string.Format("BUY ALL ITEMS FOR {0} GOLD CROWNS", 10),
                    BulkPrice = 10
                };
                allItemsWithGoldButton.Clicked += SectionPage.BuyItemsBulkWithGold;
                sectionArea.Children.Insert(++buttonLocationForInsertsInString, allItemsWithGoldButton);
                SectionPage.Book8Section192Buttons.Add(allItemsWithGoldButton);
            }

            // Shown only when the character owns at least one Special Item. Because the index
            // keeps advancing, this button follows the gold button when both are present.
            if (_character.SpecialItemsObs.Count > 0)
            {
                var allItemsWithSpecialItemButton = new MarketButton(marketItems)
                {
                    Text = "SWAP ALL THREE OF THESE BACKPACK ITEMS FOR ONE OF YOUR SPECIAL ITEMS"
                };
                allItemsWithSpecialItemButton.Clicked += SectionPage.BuyItemsBulkWithSpecialItem;
                sectionArea.Children.Insert(++buttonLocationForInsertsInString, allItemsWithSpecialItemButton);
                SectionPage.Book8Section192Buttons.Add(allItemsWithSpecialItemButton);
            }
        }

        public void ParseSection196(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Any item whose name contains "Laumspur" counts, so a differently named Laumspur
            // potion also qualifies. Klorva is checked through HasItem with its full name.
            var hasLaumspur = _character.Items.Any(i => i.Name.Contains("Laumspur"));
            var hasKlorva = _character.HasItem("Potion of Klorva");
            SectionParser.CreateSpecialSection(
                sectionSpecialHtml,
                sectionArea,
                new List<bool> { hasLaumspur, hasKlorva, !hasLaumspur && !hasKlorva }
            );
        }

        public void ParseSection213(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Identical to section 138, including the Deliverance reduction from 3 to 1.
            ParseSection138(sectionSpecialHtml, sectionArea);
        }

        public void ParseSection218(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false });
            SectionPage.IsLoseEnduranceSection = true;
            // The two constructor values 2 and 4 are passed straight to
            // OddEvenEnduranceLossButton; the handler decides which applies.
            var b = new OddEvenEnduranceLossButton(2, 4);
            b.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection221(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false });
            SectionPage.IsLoseEnduranceSection = true;
            // IsZeroTen is set on this random endurance loss button.
            var b = new RandomEnduranceLossButton { IsZeroTen = true };
            b.Clicked += SectionPage.RandomEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection227(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Two controls follow the parsed content: the meal market first, then the random
            // number button, since the index is incremented before each insert.
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false, false });
            // Two free Meal items with no price set, offered under the label CHOOSE ITEMS.
            var b = new MarketButton(new List<Item>
            {
                new Item("Meal", StorageType.Backpack, null),
                new Item("Meal", StorageType.Backpack, null)
            }) { Text = "CHOOSE ITEMS" };
            b.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);

            // add random number button
            var randomButton = new RandomNumberButton();
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, randomButton);
        }

        public void ParseSection233(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Matches any item whose name contains "Chai Spear". The second flag is always true,
            // so that content is shown whether or not the spear is carried.
            var hasChaiSpear = _character.Items.Any(i => i.Name.Contains("Chai Spear"));
            SectionParser.CreateSpecialSection(
                sectionSpecialHtml,
                sectionArea,
                new List<bool> { hasChaiSpear, true }
            );
        }

        public void ParseSection234(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // Both flags are true, and the button follows the parsed content.
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true, true });
            var b = new ButtonWithPadding { Text = "PICK A NUMBER" };
            b.Clicked += SectionPage.RandomRenWin_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection237(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            // Swords, axes and similar weapons carry ItemStatus.Equip, while the Bow and the
            // arrows are given a null status.
            var marketButton = new MarketButton(new List<Item> {
                Item.CreateChaiSpear(),
                Item.CreateArmourOfLife(),
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword },
                new Item("Broadsword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Broadsword },
                Item.CreateQuiver(),
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                new Item("Short Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.ShortSword },
                new Item("6 Arrows", StorageType.Special, null),
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe },
                new Item("Warhammer", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Warhammer },
                new Item("Bow", StorageType.Weapon, null) { WeaponType = WeaponType.Bow },
                new Item("Mace", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Mace },
            });
            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(++buttonLocationForInsertsInString, marketButton);
        }

        public void ParseSection248(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            // highKaiMastery (5 or higher) implies midKaiMastery (3 or higher), so the two flags
            // are nested thresholds.
            var highKaiMastery = (int)_character.KaiMasteryLevel >= 5;
            var midKaiMastery = (int)_character.KaiMasteryLevel >= 3;
            var hasXiDie = _character.HasItem("Xi-die");
            SectionParser.CreateSpecialSection(
                sectionSpecialHtml,
                sectionArea,
                new List<bool> { highKaiMastery, midKaiMastery && hasXiDie, !highKaiMastery && !(midKaiMastery && hasXiDie) }
            );
        }

        public void ParseSection265(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { true });
            var specialItemButton = new ItemButton(new Item("The Tome of Tzu", StorageType.Special, null))
            {
                Text = "RECORD THE TOME OF TZU"
            };
            specialItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, specialItemButton);
        }

        public void ParseSection267(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false });
            var specialItemButton = new ItemButton(new Item("Arrow of Atonement", StorageType.Special, null)
            {
                CanBeDropped = false
            })
            {
                // Unlike ParseSection265, the flag list here is {false}.
                Text = "RECORD THE ARROW OF ATONEMENT"
            };
            specialItemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, specialItemButton);
        }

        public void ParseSection275(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false });
            SectionPage.IsLoseEnduranceSection = true;
            // Same as section 221, with NoDeliveranceMalus set to 2.
            var b = new RandomEnduranceLossButton { IsZeroTen = true, NoDeliveranceMalus = 2 };
            b.Clicked += SectionPage.RandomEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, b);
        }

        public void ParseSection289(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var highKaiMastery = (int)_character.KaiMasteryLevel >= 3;
            SectionParser.CreateSpecialSection(
                sectionSpecialHtml,
                sectionArea,
                new List<bool> { highKaiMastery, !highKaiMastery }
            );
        }

        public void ParseSection297(IEnumerable<HtmlNode> sectionSpecialHtml, StackLayout sectionArea)
        {
            var buttonLocationForInsertsInString = SectionParser.CreateSpecialSection(sectionSpecialHtml, sectionArea, new List<bool> { false, false });
            SectionPage.IsItemRemovalSection = true;
            // Of all carried items whose names contain "Laumspur", OrderBy picks the one with the
            // smallest ChangeEND. Example: with ChangeEND values 4 and 3 it takes the 3. With none
            // carried FirstOrDefault gives null.
            var item = _character.Items.Where(i => i.Name.Contains("Laumspur")).OrderBy(i => i.ChangeEND).FirstOrDefault();
            // When no Laumspur is found, item?.Name passes null as the name, and the storage type
            // is always Backpack even though the search covered all items.
            var removeItemButton = new RemoveItemButton(item?.Name, StorageType.Backpack) { Text = "ERASE THE LAUMSPUR" };
            removeItemButton.Clicked += SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++buttonLocationForInsertsInString, removeItemButton);
        }
    }
}
