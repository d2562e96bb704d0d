/*
 * Builds the interactive parts of special sections. Each ParseSectionN method first has
 * SectionParser.CreateSpecialSection render the section's nodes into sectionArea. It passes a list
 * of flags computed from the character's items, disciplines or mastery level, then inserts game
 * buttons just after the index that call returns. Buttons are wired to handlers on the shared
 * SectionPage, and before inserting one most methods set a matching Is...Section flag on that
 * page, so state is shared through those properties. When a found inventory item should be
 * consumed by a choice, the method sets ItemToUse on SectionPage.NextSectionButtons after
 * rendering. Many sections delegate to another section's method.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using HtmlAgilityPack;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Pages;
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.BL.SpecialSections
{
    /// <summary>
    /// Section handlers for one book, called by section number through ISpecialSections; every
    /// handler takes the section's HTML nodes and the StackLayout that receives both the rendered
    /// text and the extra buttons.
    /// </summary>
    public class SpecialSectionsBook4 : ISpecialSections
    {
        /// <summary>
        /// Page that owns the character, the shared section flags, the click handlers and the
        /// NextSectionButtons list that several handlers write into after rendering.
        /// </summary>
        public SectionPage SectionPage { get; set; }
        /// <summary>
        /// Renderer whose CreateSpecialSection call comes first in every handler here; its returned
        /// index is the anchor for all later Insert calls.
        /// </summary>
        public SectionParser SectionParser { get; set; }
        /// <summary>
        /// Built once in the constructor, keyed by fight type; a number may sit under several keys,
        /// so 4 appears under Bow, Dagger and Quarterstaff alike.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// Returns a fresh HashSet on every read, so a caller that adds or removes entries changes
        /// only its own copy and the next read again holds the same four numbers.
        /// </summary>
        public static HashSet<int> HuntmasteryUnusable
        {
            get
            {
                return new HashSet<int> { 13, 63, 162, 194 };
            }
        }

        /// <summary>
        /// A 10 by 10 table whose cells are all single digits from 0 to 9; it is rebuilt on every
        /// read, so callers may write into the returned array without affecting later reads.
        /// </summary>
        public static int[,] RandomNumberTable
        {
            get
            {
                return new int[,] {{4, 5, 0, 1, 6, 2, 3, 7, 8, 1},
                {0, 3, 0, 1, 1, 4, 8, 7, 6, 5},
                {7, 1, 2, 0, 5, 9, 4, 6, 8, 4},
                {3, 1, 7, 6, 1, 5, 8, 0, 5, 6},
                {9, 7, 9, 4, 2, 6, 0, 3, 4, 3},
                {6, 4, 4, 7, 8, 0, 7, 5, 0, 2},
                {9, 3, 2, 0, 5, 8, 2, 4, 9, 6},
                {7, 4, 2, 7, 8, 5, 9, 1, 6, 5},
                {5, 2, 4, 4, 2, 5, 8, 6, 1, 8},
                {8, 7, 2, 6, 3, 5, 1, 8, 5, 0}};
            }
        }

        /// <summary>
        /// Both references are stored before the bonus table is built, and every handler below
        /// dereferences them, so neither may be null when a handler runs.
        /// </summary>
        public SpecialSectionsBook4(SectionPage sectionPage, SectionParser sectionParser)
        {
            this.SectionPage = sectionPage;
            this.SectionParser = sectionParser;

            // The property is set only here, so each instance gets its own dictionary and sets
            // that outside code can still modify through the public setter or the returned
            // reference.
            KaiWeaponBonuses = GetKaiWeaponBonuses();
        }

        /// <summary>
        /// Builds the map from fight type to numbers. Several entries match section numbers handled
        /// in this class, for example 9, 138, 185 and 211 all route to ParseSection9 and all sit
        /// under Axe.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            // This local shadows the property of the same name; nothing here touches the property,
            // which the constructor assigns from the return value.
            Dictionary<FightType, HashSet<int>> KaiWeaponBonuses = new Dictionary<FightType, HashSet<int>>();

            // Add throws on a repeated key, so each fight type may be added once; a number
            // repeated inside one set would be dropped silently by the HashSet.
            KaiWeaponBonuses.Add(FightType.Axe, new HashSet<int> { 9, 138, 185, 196, 211, 24, 84, 126, 217, 277, 304, 52, 160, 73, 80, 161 });
            KaiWeaponBonuses.Add(FightType.Bow, new HashSet<int> { 4, 29, 68, 206, 317, 31, 75, 92, 136, 154, 182, 264, 282, 101, 265, 312, 223, 245 });
            KaiWeaponBonuses.Add(FightType.Broadsword, new HashSet<int> { 75, 92, 136, 154, 182, 264, 282 });
            KaiWeaponBonuses.Add(FightType.Dagger, new HashSet<int> { 4, 29, 68, 206, 317, 24, 84, 126, 217, 277, 304, 52, 160, 73, 161, 299 });
            KaiWeaponBonuses.Add(FightType.Quarterstaff, new HashSet<int> { 4, 29, 68, 206, 317, 245 });

            return KaiWeaponBonuses;
        }

        /// <summary>
        /// The single false flag leaves the rendered choice closed. Because Insert uses ++i, the
        /// endurance button lands at i+1 and the fight button at i+2; if CreateSpecialSection
        /// returns 3, they go to 4 and 5.
        /// </summary>
        public void ParseSection4(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            // The page flag is raised before the button is added, matching the order used by every
            // endurance-loss handler here.
            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(1) { Text = "LOSE 1 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Duadon River Serpent", 39, 28, true, true, SectionPage.CurrentSection);
            // The fight starts disabled and a reference is kept on SectionPage.FightButton, which
            // is the only handle the page has to this button after the method returns.
            fightButton.IsEnabled = false;
            fightButton.Clicked += SectionPage.Fight_Clicked;
            SectionPage.FightButton = fightButton;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Shared by sections 138, 185 and 211, which call this method unchanged; any edit to the
        /// enemy or its stats applies to all four.
        /// </summary>
        public void ParseSection9(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            // This overload takes one extra integer, 2, ahead of the current section; other
            // serpent and horse-scout fights pass their stats without it.
            FightButton fightButton = new FightButton("Eldenoran Horse-scouts", 34, 34, false, false, 2, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Two-meal market with an open choice; sections 49, 110 and 230 delegate here, while 326
        /// rebuilds the same list because it needs two true flags instead of one.
        /// </summary>
        public void ParseSection19(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            // The true flag keeps the single choice available from the start, unlike the fight
            // sections above that pass false.
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Same enemy as section 4 with one point less in the second stat, and this fight button is
        /// enabled and not stored on the page.
        /// </summary>
        public void ParseSection29(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Duadon River Serpent", 39, 27, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// A weapon counts as removable only when it is stored as a weapon and is not a bow; a
        /// character holding just a bow gets removable false.
        /// </summary>
        public void ParseSection39(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            // Materialising the filter and comparing Count with 0 gives the same answer as Any,
            // after walking every item once.
            bool removable = SectionPage.Character.Items.Where(it => it.StorageType == StorageType.Weapon && !it.IsBow()).ToList().Count > 0;
            // The flag is the inverse of removable: with no removable weapon the choice is opened
            // at once, otherwise it stays closed and the removal button below is added instead.
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { !removable });

            if (removable)
            {
                SectionPage.IsWeaponRemovalSection = true;
                ButtonWithPadding button = new ButtonWithPadding { Text = "CHOOSE 1 WEAPON" };
                button.Clicked += SectionPage.RemoveWeaponNoBow_Clicked;
                sectionArea.Children.Insert(++i, button);
            }
        }

        /// <summary>
        /// Shared by section 280. Each potion name is matched exactly and case-sensitively against
        /// the inventory, and the names equal those sold in sections 128 and 274, so a rename must
        /// be made in all three places.
        /// </summary>
        public void ParseSection40(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            var potionOfGallowbrush = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Potion of Gallowbrush");
            var graveweedConcentrate = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Graveweed Concentrate");
            var potionOfMokradon = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Potion of Mokradon");
            var potionOfVolzoc = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Potion of Volzoc");
            var ghilev = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Ghilev");

            // The first five flags follow the order of the lookups above and the last is always
            // true; the ItemToUse writes below reuse those same positions 0 to 4.
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool>
            {
                potionOfGallowbrush != null,
                graveweedConcentrate != null,
                potionOfMokradon != null,
                potionOfVolzoc != null,
                ghilev != null,
                true
            });

            // Each write assumes NextSectionButtons already holds an entry at that index, which is
            // why these assignments come after CreateSpecialSection and only when the matching
            // flag was true.
            if (potionOfGallowbrush != null)
            {
                SectionPage.NextSectionButtons[0].ItemToUse = potionOfGallowbrush;
            }

            if (graveweedConcentrate != null)
            {
                SectionPage.NextSectionButtons[1].ItemToUse = graveweedConcentrate;
            }

            if (potionOfMokradon != null)
            {
                SectionPage.NextSectionButtons[2].ItemToUse = potionOfMokradon;
            }

            if (potionOfVolzoc != null)
            {
                SectionPage.NextSectionButtons[3].ItemToUse = potionOfVolzoc;
            }

            if (ghilev != null)
            {
                SectionPage.NextSectionButtons[4].ItemToUse = ghilev;
            }
        }

        /// <summary>
        /// Lose 3 Endurance, then eat a meal; both page flags are set, and the two buttons go to
        /// i+1 and i+2 in that order.
        /// </summary>
        public void ParseSection43(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3) { Text = "LOSE 3 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMeal = new ButtonWithPadding() { Text = "EAT A MEAL" };
            eatMeal.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++i, eatMeal);
        }

        /// <summary>
        /// Reuses the two-meal market of section 19 without change.
        /// </summary>
        public void ParseSection49(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection19(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Shared by section 160. The two false flags keep both choices closed; the fight uses
        /// RoundsFight_Clicked rather than Fight_Clicked, with RoundsForNextSection set to 5 before
        /// the handler is attached.
        /// </summary>
        public void ParseSection52(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Vorka Rune Defenders", 40, 35, false, false, SectionPage.CurrentSection);
            fightButton.RoundsForNextSection = 5;
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Records the Dungeon Keys as a special item; section 165 delegates here and section 198
        /// later looks for an item with exactly this name.
        /// </summary>
        public void ParseSection54(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            ItemButton itemButton = new ItemButton(new Item("Dungeon Keys", StorageType.Special));
            itemButton.Text = "RECORD DUNGEON KEYS";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++i, itemButton);
        }

        /// <summary>
        /// Lose 4 Endurance followed by a discipline choice; the two page flags are set just before
        /// their buttons are inserted.
        /// </summary>
        public void ParseSection61(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(4) { Text = "LOSE 4 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsLoseDisciplineSection = true;
            ButtonWithPadding loseDisciplineButton = new ButtonWithPadding { Text = "CHOOSE DISCIPLINE" };
            loseDisciplineButton.Clicked += SectionPage.LoseDiscipline_Clicked;
            sectionArea.Children.Insert(++i, loseDisciplineButton);
        }

        /// <summary>
        /// The odd or even loss button is built with the values 2 and 4 and handled by
        /// OddEvenEnduranceLoss_Clicked; only the endurance page flag is raised.
        /// </summary>
        public void ParseSection62(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            OddEvenEnduranceLossButton oddEvenEnduranceLossButton = new OddEvenEnduranceLossButton(2, 4);
            oddEvenEnduranceLossButton.Text = "PICK A NUMBER";
            oddEvenEnduranceLossButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++i, oddEvenEnduranceLossButton);
        }

        /// <summary>
        /// Two open choices plus a single arrow-replenish button placed right after the rendered
        /// text.
        /// </summary>
        public void ParseSection66(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true, true });

            ButtonWithPadding replenishArrowsButton = new ButtonWithPadding { Text = "REPLENISH ARROWS" };
            replenishArrowsButton.Clicked += SectionPage.ReplenishArrows_Clicked;
            sectionArea.Children.Insert(++i, replenishArrowsButton);
        }

        /// <summary>
        /// Lose 6 Endurance, then lose up to two backpack items.
        /// </summary>
        public void ParseSection67(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(6) { Text = "LOSE 6 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            // Kai Clothes are filtered out by name, so the undroppable item added in section 156
            // can never be offered for removal here.
            List<Item> backpackItems = SectionPage.Character.BackpackObs.ToList().Where(item => item.Name != "Kai Clothes").ToList();
            // An empty backpack adds no removal button and leaves IsItemRemovalSection unset by
            // this handler.
            if (backpackItems.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;
                // The number to remove is min(count, 2): one eligible item gives 1, five give 2,
                // so the request never exceeds what the filtered list holds.
                ItemRemovalButton itemRemovalButton = new ItemRemovalButton(backpackItems, new Dictionary<StorageType, int>() { { StorageType.Backpack, backpackItems.Count >= 2 ? 2 : backpackItems.Count } });
                itemRemovalButton.Text = "CHOOSE 2 BACKPACK ITEMS";
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++i, itemRemovalButton);
            }
        }

        /// <summary>
        /// Serpent fight with stats 40 and 32, enabled from the start and wired to the ordinary
        /// fight handler.
        /// </summary>
        public void ParseSection68(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Duadon River Serpent", 40, 32, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Mace and Small Shovel for sale with one open choice; section 323 rebuilds the same list
        /// for two open choices.
        /// </summary>
        public void ParseSection71(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Mace", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Mace },
                new Item("Small Shovel", StorageType.Backpack)
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Two healing potions made by the same factory call with arguments 0 and 4, behind two
        /// open choices.
        /// </summary>
        public void ParseSection72(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true, true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Same enemy and stats as sections 154 and 182, each of which builds its own button rather
        /// than delegating.
        /// </summary>
        public void ParseSection75(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Zorkaan the Soultaker", 58, 46, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Tool market with one open choice; the Axe is the only weapon among the eight items and
        /// the only one with Equip status.
        /// </summary>
        public void ParseSection79(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Hammer", StorageType.Backpack),
                new Item("Pliers", StorageType.Backpack),
                new Item("Pincers", StorageType.Backpack),
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe },
                new Item("Rope", StorageType.Backpack),
                new Item("Spike", StorageType.Backpack),
                new Item("Plane", StorageType.Backpack),
                new Item("Saw", StorageType.Backpack)
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Single-round fight with the unarmoured captain, using a five-argument overload that ends
        /// with 0 and the SingleRoundFight_Clicked handler.
        /// </summary>
        public void ParseSection80(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Sinistrari Captain (unarmoured)", 48, 30, SectionPage.CurrentSection, 0);
            fightButton.Clicked += SectionPage.SingleRoundFight_Clicked;
            // The insert and the assignment to SectionPage.FightButton share one line; the page
            // keeps a reference to this button as in section 4.
            sectionArea.Children.Insert(++i, fightButton); SectionPage.FightButton = fightButton;
        }

        /// <summary>
        /// Records the Tekaro Chalice whatever the flags say; sections 263 and 270 later search for
        /// an item with this exact name.
        /// </summary>
        public void ParseSection91(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            // Both checks read current character state each time the section is parsed, so gaining
            // the discipline or rank later changes which choice opens.
            bool hasGrandPathsmanship = SectionPage.Character.HasActiveDiscipline(Disciplines.GrandPathsmanship);
            bool hasKaiMastery2 = SectionPage.Character.KaiMasteryLevel >= KaiMasteryLevels.KaiGrandMasterSuperior;

            // The two choices never open together. The first needs both GrandPathsmanship and at
            // least KaiGrandMasterSuperior, and the second opens only when that pair is missing.
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { hasGrandPathsmanship && hasKaiMastery2, !(hasGrandPathsmanship && hasKaiMastery2) });

            ItemButton itemButton = new ItemButton(new Item("Tekaro Chalice", StorageType.Backpack));
            itemButton.Text = "RECORD THE TEKARO CHALICE";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++i, itemButton);
        }

        /// <summary>
        /// Lose 8 Endurance, then eat a meal, with the two page flags set in that order.
        /// </summary>
        public void ParseSection99(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(8) { Text = "LOSE 8 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMeal = new ButtonWithPadding() { Text = "EAT A MEAL" };
            eatMeal.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++i, eatMeal);
        }

        /// <summary>
        /// Reuses the two-meal market of section 19 without change.
        /// </summary>
        public void ParseSection110(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection19(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Sells the four potions that section 40 looks up by name; section 274 builds an identical
        /// list.
        /// </summary>
        public void ParseSection128(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true, true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Potion of Gallowbrush", StorageType.Backpack) { Description = "Induces sleep for 1–2 hours per dose" },
                new Item("Graveweed Concentrate", StorageType.Backpack) { Description = "Fatal when swallowed" },
                new Item("Potion of Mokradon", StorageType.Backpack) { Description = "Causes irreversible blindness in humans" },
                new Item("Potion of Volzoc", StorageType.Backpack) { Description = "Causes violent hallucinations" }
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Reuses the horse-scout fight of section 9 without change.
        /// </summary>
        public void ParseSection138(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection9(sectionNodes, sectionArea);
        }

        /// <summary>
        /// The question text is fixed here rather than read from the section nodes, unlike sections
        /// 158 and 297, and the button is built with 280 as its second argument.
        /// </summary>
        public void ParseSection148(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            RiddleButton riddleButton = new RiddleButton("1. How many gate guards did you encounter when you first arrived at Duadon?" +
                        "\n2. How many Grand Master Disciplines are achieved upon reaching the rank of Kai Grand Guardian?" +
                        "\n3. How many bridges still remained intact at Quarlen when the New Order Kai entered the town?\n", 280);
            riddleButton.Text = "ANSWER THE QUESTION";
            // The hint gives two of the three numbers asked for in the text above, leaving only
            // the middle one to the player.
            riddleButton.Hint = "The first number is 2 and the third is 0";
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++i, riddleButton);
        }

        /// <summary>
        /// Lose 3 Endurance, then eat a meal, built the same way as section 43.
        /// </summary>
        public void ParseSection153(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3) { Text = "LOSE 3 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMealButton = new ButtonWithPadding() { Text = "EAT A MEAL" };
            eatMealButton.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++i, eatMealButton);
        }

        /// <summary>
        /// Zorkaan fight with the same stats as sections 75 and 182.
        /// </summary>
        public void ParseSection154(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Zorkaan the Soultaker", 58, 46, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Kai Clothes take two slots and cannot be dropped; section 348 delegates here and section
        /// 67 excludes this name from its removal list.
        /// </summary>
        public void ParseSection156(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            ItemButton itemButton = new ItemButton(new Item("Kai Clothes", StorageType.Backpack) { Size = 2, CanBeDropped = false });
            itemButton.Text = "RECORD KAI CLOTHES";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++i, itemButton);
        }

        /// <summary>
        /// The question is the second node's text, HTML-decoded, so the section must render at
        /// least two nodes or ElementAt throws ArgumentOutOfRangeException.
        /// </summary>
        public void ParseSection158(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            RiddleButton riddleButton = new RiddleButton(System.Web.HttpUtility.HtmlDecode(sectionNodes.ElementAt(1).InnerText), 221);
            riddleButton.Text = "ANSWER THE QUESTION";
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++i, riddleButton);
        }

        /// <summary>
        /// Reuses the five-round Vorka Rune Defenders fight of section 52.
        /// </summary>
        public void ParseSection160(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection52(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Vorka fight with stats 38 and 36, the only fight here built with true then false as its
        /// two flags apart from the wounded Vorka in 299.
        /// </summary>
        public void ParseSection161(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Vorka", 38, 36, true, false, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Reuses the Dungeon Keys record of section 54.
        /// </summary>
        public void ParseSection165(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection54(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Same pattern as section 40 with three vials: flags 0 to 2 follow the lookups and a
        /// fourth, always-true flag follows them. The names match the items sold in sections 256
        /// and 349.
        /// </summary>
        public void ParseSection175(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            var redVial = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Red Vial");
            var blueVial = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Blue Vial");
            var yellowVial = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Yellow Vial");

            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool>
            {
                redVial != null,
                blueVial != null,
                yellowVial != null,
                true
            });

            // Each write relies on NextSectionButtons holding an entry at that index, which
            // CreateSpecialSection must have produced.
            if (redVial != null)
            {
                SectionPage.NextSectionButtons[0].ItemToUse = redVial;
            }

            if (blueVial != null)
            {
                SectionPage.NextSectionButtons[1].ItemToUse = blueVial;
            }

            if (yellowVial != null)
            {
                SectionPage.NextSectionButtons[2].ItemToUse = yellowVial;
            }
        }

        /// <summary>
        /// Both choices stay closed; the random button carries three disciplines with bonuses 3, 2
        /// and 1, kept in matching order and equal length.
        /// </summary>
        public void ParseSection178(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false, false });

            RandomNumberButton randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines>
                {
                    Disciplines.GrandHuntmastery,
                    Disciplines.GrandWeaponmastery,
                    Disciplines.AnimalMastery
                },
                DisciplineBonuses = new List<int> { 3, 2, 1 }
            };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++i, randomButton);
        }

        /// <summary>
        /// Zorkaan fight again; only the variable name differs from sections 75 and 154.
        /// </summary>
        public void ParseSection182(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton zorkaanButton = new FightButton("Zorkaan the Soultaker", 58, 46, true, true, SectionPage.CurrentSection);
            zorkaanButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, zorkaanButton);
        }

        /// <summary>
        /// Reuses the horse-scout fight of section 9 without change.
        /// </summary>
        public void ParseSection185(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection9(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Records the Phosphor Bomb that section 340 later searches for by exact name.
        /// </summary>
        public void ParseSection186(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            ItemButton itemButton = new ItemButton(new Item("Phosphor Bomb", StorageType.Backpack));
            itemButton.Text = "RECORD THE PHOSPHOR BOMB";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++i, itemButton);
        }

        /// <summary>
        /// Exactly one of the two flags is true: keys open the first choice, no keys open the
        /// second, and no button is added.
        /// </summary>
        public void ParseSection198(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            // Exists is a List method, so Items is a List here; matching uses the exact name
            // recorded in section 54.
            bool hasKeys = SectionPage.Character.Items.Exists(item => item.Name == "Dungeon Keys");

            SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { hasKeys, !hasKeys });
        }

        /// <summary>
        /// Serpent fight like section 317 but passing an extra 4 through the longer overload used
        /// by section 9.
        /// </summary>
        public void ParseSection206(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Duadon River Serpent", 39, 28, true, true, 4, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Reuses the horse-scout fight of section 9 without change.
        /// </summary>
        public void ParseSection211(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection9(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Unlike sections 91 and 198, several flags can be true together; the fourth opens with
        /// either the discipline or the item, and the last is always true.
        /// </summary>
        public void ParseSection214(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            bool hasKaiAlchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            bool hasMagiMagic = SectionPage.Character.HasActiveDiscipline(Disciplines.MagiMagic);
            bool hasKaiSurge = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiSurge);
            bool hasAnimalMastery = SectionPage.Character.HasActiveDiscipline(Disciplines.AnimalMastery);
            bool hasEyeOfLhaz = SectionPage.Character.Items.Exists(item => item.Name == "Eye of Lhaz");

            SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool>
            {
                hasKaiAlchemy,
                hasMagiMagic,
                hasKaiSurge,
                hasAnimalMastery || hasEyeOfLhaz,
                true
            });
        }

        /// <summary>
        /// Lose 5 Endurance, then eat a meal.
        /// </summary>
        public void ParseSection216(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(5) { Text = "LOSE 5 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMeal = new ButtonWithPadding() { Text = "EAT A MEAL" };
            eatMeal.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++i, eatMeal);
        }

        /// <summary>
        /// Lose 1 Endurance, then eat a meal.
        /// </summary>
        public void ParseSection220(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(1) { Text = "LOSE 1 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMeal = new ButtonWithPadding() { Text = "EAT A MEAL" };
            eatMeal.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++i, eatMeal);
        }

        /// <summary>
        /// Records Ghilev, one of the five names section 40 looks up.
        /// </summary>
        public void ParseSection225(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            ItemButton itemButton = new ItemButton(new Item("Ghilev", StorageType.Backpack) { Description = "A fungus that can induce sleep in humans and animals when swallowed" });
            itemButton.Text = "RECORD GHILEV";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++i, itemButton);
        }

        /// <summary>
        /// Reuses the two-meal market of section 19 without change.
        /// </summary>
        public void ParseSection230(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection19(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Lose 2 Endurance, then eat a meal.
        /// </summary>
        public void ParseSection235(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(2) { Text = "LOSE 2 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMeal = new ButtonWithPadding() { Text = "EAT A MEAL" };
            eatMeal.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++i, eatMeal);
        }

        /// <summary>
        /// Weapon market of twenty items, two of each weapon priced from 3 to 10; the constructor
        /// also gets the list 50 and 1.
        /// </summary>
        public void ParseSection237(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(
                new List<Item>
                {
                    new Item("Dagger", StorageType.Weapon, ItemStatus.Equip){ Price = 3, WeaponType = WeaponType.Dagger },
                    new Item("Dagger", StorageType.Weapon, ItemStatus.Equip){ Price = 3, WeaponType = WeaponType.Dagger },
                    new Item("Quarterstaff", StorageType.Weapon, ItemStatus.Equip){ Price = 3, WeaponType = WeaponType.Quarterstaff },
                    new Item("Quarterstaff", StorageType.Weapon, ItemStatus.Equip){ Price = 3, WeaponType = WeaponType.Quarterstaff },
                    new Item("Spear", StorageType.Weapon, ItemStatus.Equip){ Price = 5, WeaponType = WeaponType.Spear },
                    new Item("Spear", StorageType.Weapon, ItemStatus.Equip){ Price = 5, WeaponType = WeaponType.Spear },
                    new Item("Short Sword", StorageType.Weapon, ItemStatus.Equip){ Price = 6, WeaponType = WeaponType.ShortSword },
                    new Item("Short Sword", StorageType.Weapon, ItemStatus.Equip){ Price = 6, WeaponType = WeaponType.ShortSword },
                    new Item("Axe", StorageType.Weapon, ItemStatus.Equip){ Price = 6, WeaponType = WeaponType.Axe },
                    new Item("Axe", StorageType.Weapon, ItemStatus.Equip){ Price = 6, WeaponType = WeaponType.Axe },
                    new Item("Mace", StorageType.Weapon, ItemStatus.Equip){ Price = 6, WeaponType = WeaponType.Mace },
                    new Item("Mace", StorageType.Weapon, ItemStatus.Equip){ Price = 6, WeaponType = WeaponType.Mace },
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip){ Price = 7, WeaponType = WeaponType.Sword },
                    new Item("Sword", StorageType.Weapon, ItemStatus.Equip){ Price = 7, WeaponType = WeaponType.Sword },
                    new Item("Warhammer", StorageType.Weapon, ItemStatus.Equip){ Price = 7, WeaponType = WeaponType.Warhammer },
                    new Item("Warhammer", StorageType.Weapon, ItemStatus.Equip){ Price = 7, WeaponType = WeaponType.Warhammer },
                    new Item("Broadsword", StorageType.Weapon, ItemStatus.Equip){ Price = 9, WeaponType = WeaponType.Broadsword },
                    new Item("Broadsword", StorageType.Weapon, ItemStatus.Equip){ Price = 9, WeaponType = WeaponType.Broadsword },
                    new Item("Bow", StorageType.Weapon){ Price = 10, WeaponType = WeaponType.Bow },
                    new Item("Bow", StorageType.Weapon){ Price = 10, WeaponType = WeaponType.Bow }
                }, new List<int>() { 50, 1 })
            {
                Text = "BUY ITEMS",
            };
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Sells the three vials section 175 looks for, each with the same description; section 349
        /// sells the same names with different descriptions.
        /// </summary>
        public void ParseSection256(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Red Vial", StorageType.Special) { Description = "Possess strong psychic properties" },
                new Item("Blue Vial", StorageType.Special) { Description = "Possess strong psychic properties" },
                new Item("Yellow Vial", StorageType.Special) { Description = "Possess strong psychic properties" }
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Exactly one flag is true, depending on whether the chalice from sections 91 or 310 is
        /// held, and when it is, the first next-section button is set to use it.
        /// </summary>
        public void ParseSection263(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            var tekaroChalice = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Tekaro Chalice");

            SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { tekaroChalice != null, tekaroChalice == null });
            if (tekaroChalice != null)
            {
                SectionPage.NextSectionButtons[0].ItemToUse = tekaroChalice;
            }
        }

        /// <summary>
        /// Reuses the chalice check of section 263 without change.
        /// </summary>
        public void ParseSection270(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection263(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Identical to the potion market of section 128.
        /// </summary>
        public void ParseSection274(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Potion of Gallowbrush", StorageType.Backpack) { Description = "Induces sleep for 1–2 hours per dose" },
                new Item("Graveweed Concentrate", StorageType.Backpack) { Description = "Fatal when swallowed" },
                new Item("Potion of Mokradon", StorageType.Backpack) { Description = "Causes irreversible blindness in humans" },
                new Item("Potion of Volzoc", StorageType.Backpack) { Description = "Causes violent hallucinations" }
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Reuses the five-item lookup of section 40 without change.
        /// </summary>
        public void ParseSection280(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection40(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Lose 3 Endurance, then remove exactly one backpack item; unlike section 67 the list here
        /// is not filtered by name.
        /// </summary>
        public void ParseSection284(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3) { Text = "LOSE 3 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            List<Item> backpackItems = SectionPage.Character.BackpackObs.ToList();
            // An empty backpack adds no removal button and leaves IsItemRemovalSection unset by
            // this handler.
            if (backpackItems.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;
                ItemRemovalButton itemRemovalButton = new ItemRemovalButton(backpackItems, new Dictionary<StorageType, int>() { { StorageType.Backpack, 1 } });
                itemRemovalButton.Text = "CHOOSE 1 BACKPACK ITEMS";
                itemRemovalButton.Clicked += SectionPage.ItemRemovalButton_Clicked;
                sectionArea.Children.Insert(++i, itemRemovalButton);
            }
        }

        /// <summary>
        /// Discipline loss only, with one closed choice.
        /// </summary>
        public void ParseSection289(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseDisciplineSection = true;
            ButtonWithPadding loseDisciplineButton = new ButtonWithPadding { Text = "CHOOSE DISCIPLINE" };
            loseDisciplineButton.Clicked += SectionPage.LoseDiscipline_Clicked;
            sectionArea.Children.Insert(++i, loseDisciplineButton);
        }

        /// <summary>
        /// Four-item market; only the Flute carries the Music status.
        /// </summary>
        public void ParseSection292(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(
                new List<Item>
                {
                    new Item("Bowl", StorageType.Backpack),
                    new Item("Mirror", StorageType.Backpack),
                    new Item("Pitcher", StorageType.Backpack),
                    new Item("Flute", StorageType.Backpack, ItemStatus.Music)
                });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }


        /// <summary>
        /// The question comes from the third node, HTML-decoded, so at least three nodes are
        /// required or ElementAt throws; 40 is passed as the second argument.
        /// </summary>
        public void ParseSection297(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            RiddleButton riddleButton = new RiddleButton(System.Web.HttpUtility.HtmlDecode(sectionNodes.ElementAt(2).InnerText), 40);
            riddleButton.Hint = "The number of New Order Kai who hold the rank of Grand Master (including yourself) is 5";
            riddleButton.Text = "ANSWER THE QUESTION";
            riddleButton.Clicked += SectionPage.Riddle_Clicked;
            sectionArea.Children.Insert(++i, riddleButton);
        }

        /// <summary>
        /// Wounded Vorka, lasting four rounds through RoundsFight_Clicked; the rounds value is set
        /// before the handler is attached.
        /// </summary>
        public void ParseSection299(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Vorka (wounded)", 36, 34, true, false, SectionPage.CurrentSection);
            fightButton.RoundsForNextSection = 4;
            fightButton.Clicked += SectionPage.RoundsFight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Records the same chalice as section 91, without any flag depending on character state.
        /// </summary>
        public void ParseSection310(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            ItemButton itemButton = new ItemButton(new Item("Tekaro Chalice", StorageType.Backpack));
            itemButton.Text = "RECORD THE TEKARO CHALICE";
            itemButton.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++i, itemButton);
        }

        /// <summary>
        /// Serpent fight with the same stats as section 4, but enabled and not stored on the page.
        /// </summary>
        public void ParseSection317(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsFightSection = true;
            FightButton fightButton = new FightButton("Duadon River Serpent", 39, 28, true, true, SectionPage.CurrentSection);
            fightButton.Clicked += SectionPage.Fight_Clicked;
            sectionArea.Children.Insert(++i, fightButton);
        }

        /// <summary>
        /// Three closed choices and one random button: GrandNexus gives 2, and holding an item
        /// named Dagger or Spike gives 1 each. These names match items sold in sections 237 and 79.
        /// </summary>
        public void ParseSection320(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false, false, false });

            RandomNumberButton randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines>
                {
                    Disciplines.GrandNexus
                },
                DisciplineBonuses = new List<int> { 2 },
                ItemBonuses = new Dictionary<string, int>
                {
                    { "Dagger", 1 },
                    { "Spike", 1 }
                }
            };
            randomButton.Clicked += SectionPage.RandomClicked;
            sectionArea.Children.Insert(++i, randomButton);
        }

        /// <summary>
        /// Mace and Small Shovel with two open choices, the same goods as section 71.
        /// </summary>
        public void ParseSection323(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true, true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Mace", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Mace },
                new Item("Small Shovel", StorageType.Backpack)
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// Two meals with two open choices, the same goods as section 19.
        /// </summary>
        public void ParseSection326(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true, true });

            MarketButton marketButton = new MarketButton(new List<Item>
            {
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),
            });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }

        /// <summary>
        /// An entry layout goes at i+1 and the random button at i+2, so the input sits above the
        /// button.
        /// </summary>
        public void ParseSection328(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false, false });

            sectionArea.Children.Insert(++i, SectionPage.CreateEntryLayout(EntryLayoutType.RandomNumberEnhance));

            // The new button replaces whatever SectionPage.RandomNumberButton held and starts
            // disabled; the page keeps the only reference to it.
            SectionPage.RandomNumberButton = new RandomNumberButton();
            SectionPage.RandomNumberButton.Clicked += SectionPage.RandomClicked;
            SectionPage.RandomNumberButton.IsEnabled = false;
            SectionPage.RandomNumberButton.Text = "PICK A NUMBER";
            sectionArea.Children.Insert(++i, SectionPage.RandomNumberButton);
        }

        /// <summary>
        /// Three steps in order: lose 3 Endurance, remove the first backpack item, eat a meal, each
        /// preceded by its page flag.
        /// </summary>
        public void ParseSection333(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3) { Text = "LOSE 3 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsDeleteBackpackItemSection = true;
            ButtonWithPadding deleteBackpackItemButton = new ButtonWithPadding { Text = "REMOVE FIRST BACKPACK ITEM" };
            deleteBackpackItemButton.Clicked += SectionPage.DeleteFirstBackpackItem_Clicked;
            sectionArea.Children.Insert(++i, deleteBackpackItemButton);

            SectionPage.IsMealSection = true;
            ButtonWithPadding eatMeal = new ButtonWithPadding() { Text = "EAT A MEAL" };
            eatMeal.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++i, eatMeal);
        }

        /// <summary>
        /// Lose 8 Endurance followed by a discipline choice, the same layout as section 61.
        /// </summary>
        public void ParseSection334(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(8) { Text = "LOSE 8 ENDURANCE" };
            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++i, loseEnduranceButton);

            SectionPage.IsLoseDisciplineSection = true;
            ButtonWithPadding loseDisciplineButton = new ButtonWithPadding { Text = "CHOOSE DISCIPLINE" };
            loseDisciplineButton.Clicked += SectionPage.LoseDiscipline_Clicked;
            sectionArea.Children.Insert(++i, loseDisciplineButton);
        }

        /// <summary>
        /// Same single-item pattern as section 263: exactly one flag is true, and when the bomb is
        /// held it is bound to the first next-section button.
        /// </summary>
        public void ParseSection340(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            var phosphorBomb = SectionPage.Character.Items.FirstOrDefault(item => item.Name == "Phosphor Bomb");
            SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { phosphorBomb != null, phosphorBomb == null });
            if (phosphorBomb != null)
            {
                SectionPage.NextSectionButtons[0].ItemToUse = phosphorBomb;
            }
        }

        /// <summary>
        /// Two zero-size special items are taken first, then a disabled random button with an
        /// Assimilance bonus of 1 goes at i+2.
        /// </summary>
        public void ParseSection343(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { false, false });

            MarketButton marketButton = new MarketButton(
                new List<Item>
                {
                    new Item("Skull-Tor Wristband", StorageType.Special) { Size = 0 },
                    new Item("Battle-map", StorageType.Special) { Size = 0 }
                });
            marketButton.Text = "TAKE ITEMS";
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);

            RandomNumberButton randomButton = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",
                Disciplines = new List<Disciplines>
                {
                    Disciplines.Assimilance,
                },
                DisciplineBonuses = new List<int> { 1 },
            };
            randomButton.Clicked += SectionPage.RandomClicked;
            randomButton.IsEnabled = false;
            // Storing the button on the page gives the page its only handle on this disabled
            // button.
            SectionPage.RandomNumberButton = randomButton;
            sectionArea.Children.Insert(++i, randomButton);
        }

        /// <summary>
        /// Reuses the Kai Clothes record of section 156 without change.
        /// </summary>
        public void ParseSection348(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            ParseSection156(sectionNodes, sectionArea);
        }

        /// <summary>
        /// Sells the three vials that section 175 looks up, each with its own description, behind
        /// one open choice.
        /// </summary>
        public void ParseSection349(IEnumerable<HtmlNode> sectionNodes, StackLayout sectionArea)
        {
            int i = SectionParser.CreateSpecialSection(sectionNodes, sectionArea, new List<bool> { true });

            MarketButton marketButton = new MarketButton(
                new List<Item>
                {
                    new Item("Red Vial", StorageType.Special) { Description = "Will increase your mental defences" },
                    new Item("Blue Vial", StorageType.Special) { Description = "Will boost your psychic attacks" },
                    new Item("Yellow Vial", StorageType.Special) { Description = "Will reduce the effectiveness of your psychic defences" }
                });
            marketButton.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++i, marketButton);
        }
    }
}
