/*
 * Builds the interactive parts of special sections in one book. For each such section, a
 * ParseSectionN method first works out choice flags from the SectionPage's Character. It then lets
 * SectionParser.CreateSpecialSection render the text and choices from the HTML nodes, and inserts
 * extra Xamarin.Forms buttons into the StackLayout just after the index that call returns. Each
 * added button's Clicked event is wired to a SectionPage handler, so the page applies the actual
 * effect, often alongside a page flag such as IsFightSection or IsLoseEnduranceSection raised
 * here. Many section numbers just forward to another method that builds the same layout.
 */
using HtmlAgilityPack;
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
    /// Holds the section-specific builders for this book. The two injected collaborators must be
    /// set before any ParseSectionN runs, because every method reads SectionPage.Character or calls
    /// SectionParser.
    /// </summary>
    public class SpecialSectionsBook6 : ISpecialSections
    {
        /// <summary>
        /// The page being built; supplies the Character, the current section number, the
        /// NextSectionButtons list and every Clicked handler wired below.
        /// </summary>
        public SectionPage SectionPage { get; set; }

        /// <summary>
        /// Renders a section's nodes into the layout and returns the index after which the extra
        /// buttons of this class are inserted.
        /// </summary>
        public SectionParser SectionParser { get; set; }

        /// <summary>
        /// Maps a FightType to the set of section numbers it applies to; filled once in the
        /// constructor by GetKaiWeaponBonuses.
        /// </summary>
        public Dictionary<FightType,HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// Expression-bodied static property, so every read allocates and returns a new 10-by-10
        /// array; changing one returned array never affects later reads.
        /// </summary>
        public static int[,] RandomNumberTable => new int[,]
        {
            { 4, 9, 3, 1, 6, 2, 4, 7, 8, 0 },

            { 1, 9, 0, 4, 7, 6, 8, 1, 2, 5 },

            { 9, 5, 3, 0, 7, 8, 4, 6, 1, 3 },

            { 6, 1, 7, 6, 9, 5, 0, 2, 4, 3 },

            { 1, 2, 9, 4, 7, 6, 0, 3, 5, 8 },

            { 2, 4, 3, 1, 8, 4, 7, 2, 0, 5 },

            { 7, 4, 6, 1, 9, 8, 3, 4, 1, 0 },

            { 4, 0, 1, 7, 8, 6, 9, 0, 3, 5 },

            { 8, 8, 4, 5, 2, 4, 9, 6, 1, 7 },

            { 8, 7, 3, 3, 3, 4, 1, 5, 6, 0 }
        };

        /// <summary>
        /// Stores the page and parser and builds KaiWeaponBonuses. The constructor does no section
        /// work itself; that happens only when a ParseSectionN method is called.
        /// </summary>
        public SpecialSectionsBook6(SectionPage sectionPage, SectionParser sectionParser)
        {
            this.SectionPage = sectionPage;

            this.SectionParser = sectionParser;

            KaiWeaponBonuses = GetKaiWeaponBonuses();
        }

        /// <summary>
        /// Builds a fresh dictionary with two entries. Wood lists five explicit section numbers.
        /// Underground covers every number from 1 to 350 inclusive, since Enumerable.Range(1, 350)
        /// starts at 1 and yields 350 values. Other FightType values get no key, so an indexer
        /// lookup for them throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            Dictionary<FightType, HashSet<int>> returnValue = new Dictionary<FightType, HashSet<int>>();

            returnValue[FightType.Wood] = new HashSet<int>() { 27, 50, 282, 299, 340 };

            returnValue[FightType.Underground] = Enumerable.Range(1, 350).ToHashSet();

            return returnValue;
        }

        public void ParseSection1(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // A single false flag is passed for the section's one choice. The returned index
            // anchors the insert below.
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            Item item = new Item("Sun-crystal", StorageType.Special)
            {
                Description = "A multi-faceted surface radiated beams of golden light which shimmer and sparkle with a supernatural brilliance.",
                CanBeDropped = false,
            };

            ItemButton button = new ItemButton(item);

            button.Text = "RECORD THE SUN-CRYSTAL";

            button.Clicked += SectionPage.AddItem_Clicked;

            // offSet += 1 increments before the insert, so the button lands right after the
            // rendered content. For example, if 4 is returned the button goes to index 5 and
            // offSet becomes 5.
            sectionArea.Children.Insert(offSet += 1, button);
        }

        /// <summary>
        /// Lays out an endurance loss of 3 followed by a rounds-limited fight. Sections 111 and 196
        /// reuse this exact layout.
        /// </summary>
        public void ParseSection25(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            // The flag is set before the button is added, so the page already treats this as an
            // endurance-loss section when the button is shown.
            SectionPage.IsLoseEnduranceSection = true;

            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(3);

            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;

            sectionArea.Children.Insert(offSet += 1, loseEnduranceButton);

            SectionPage.IsFightSection = true;

            // The trailing 0 and the section number go to the five-argument FightButton
            // constructor; 40 and 30 are the opponent's two combat values as used by that
            // constructor.
            FightButton fightButton = new FightButton("Shom'zaa Agarashi", 40, 30, SectionPage.CurrentSection, 0);

            // The fight starts disabled, so it cannot be used until something else on the page
            // enables it. A reference is kept in SectionPage.FightButton below, which gives the
            // page the handle it needs to do that.
            fightButton.IsEnabled = false;

            // After three rounds, RoundsFight_Clicked is the handler that acts on this limit; the
            // button only carries the number.
            fightButton.RoundsForNextSection = 3;

            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        /// <summary>
        /// Builds an ordinary fight with EvasionLength 1. Section 299 reuses it.
        /// </summary>
        public void ParseSection27(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsFightSection = true;

            // This uses the overload that takes two bools after the combat values, unlike the
            // rounds fights. The fight is not stored in SectionPage.FightButton and stays enabled.
            FightButton fightButton = new FightButton("Tomb of Andarin", 50, 50, true, true, SectionPage.CurrentSection);

            fightButton.EvasionLength = 1;

            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        /// <summary>
        /// Enables choices from the character's state. Sections 228 and 251 reuse it.
        /// </summary>
        public void ParseSection32(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            bool magiMagic = SectionPage.Character.HasActiveDiscipline(Disciplines.MagiMagic);
            bool kaiAlchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy);
            bool elementalism = SectionPage.Character.HasActiveDiscipline(Disciplines.Elementalism);

            // A bow counts only if it is not confiscated and the arrow count is non-zero. Either
            // condition alone is not enough.
            bool hasBow = SectionPage.Character.Items.Any(i => i.IsBow() && !i.IsConfiscated) && SectionPage.Character.Arrows != 0;

            // The mastery level is compared through its integer value, so the enum's numeric order
            // decides what 'at least 4' means.
            bool hasArrowSkill = (int)SectionPage.Character.KaiMasteryLevel >= 4;

            // There is one flag per choice, in order. The first needs all three of MagiMagic, a
            // usable bow with arrows, and mastery of at least 4. The second and third each need
            // one discipline, and the fourth is always open.
            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { magiMagic && hasBow && hasArrowSkill, kaiAlchemy, elementalism, true });

            // UseArrow is set on the first choice even when its flag was false. This line must
            // follow CreateSpecialSection, and ElementAt throws ArgumentOutOfRangeException if
            // NextSectionButtons is empty.
            SectionPage.NextSectionButtons.ElementAt(0).UseArrow = true;
        }

        public void ParseSection37(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // The market offers an arrow and a sword, and the meal button is added below it.
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            // The two goods are new Item instances each time the section is parsed, so purchases
            // never share objects with an earlier visit. Section 332 reuses this layout.
            List<Item> items = new List<Item>()
            {
                new Item("1 Arrow", StorageType.Special),
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Sword
                },
            };

            MarketButton marketButton = new MarketButton(items);

            marketButton.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, marketButton);

            SectionPage.IsMealSection = true;

            ButtonWithPadding button = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };

            button.Clicked += SectionPage.MealClicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        /// <summary>
        /// Asks for one backpack item to be given up, but only when there is something to give.
        /// </summary>
        public void ParseSection41(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // ToList takes a snapshot, so the count used for the flag and the list handed to the
            // button agree even if the backpack changes later.
            List<Item> backpack = SectionPage.Character.BackpackObs.ToList();

            // The single choice is enabled directly only when the backpack is empty; otherwise it
            // depends on the removal button handled by the page.
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { backpack.Count == 0 });

            if (backpack.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;

                // The dictionary caps the removal at 1 item from StorageType.Backpack.
                ItemRemovalButton button = new ItemRemovalButton(backpack, new Dictionary<StorageType, int>() { { StorageType.Backpack, 1 } });

                button.Text = "CHOOSE 1 BACKPACK ITEM";

                button.Clicked += SectionPage.ItemRemovalButton_Clicked;

                sectionArea.Children.Insert(offSet += 1, button);
            }
        }

        public void ParseSection44(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsLoseEnduranceSection = true;

            // IsZeroTen is passed to the button unchanged. How the roll is read is decided by
            // RandomEnduranceLoss_Clicked and the button, not here.
            RandomEnduranceLossButton button = new RandomEnduranceLossButton() { IsZeroTen = true };

            button.Clicked += SectionPage.RandomEnduranceLoss_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        /// <summary>
        /// Builds a rounds-limited fight that, unlike section 25, starts enabled with no endurance
        /// step first. Sections 119, 208, 342 and 348 reuse it.
        /// </summary>
        public void ParseSection45(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsFightSection = true;

            FightButton fightButton = new FightButton("Shom'zaa Agarashi", 40, 32, SectionPage.CurrentSection, 0)
            {
                RoundsForNextSection = 3
            };

            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection48(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsLoseEnduranceSection = true;

            // The two numbers are the button's odd and even loss values in the order its
            // constructor takes them. Sections 158 and 262 use other pairs.
            OddEvenEnduranceLossButton loseEnduranceButton = new OddEvenEnduranceLossButton(2,3);

            loseEnduranceButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;

            sectionArea.Children.Insert(offSet += 1, loseEnduranceButton);
        }

        public void ParseSection51(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // The two flags are exact opposites, so exactly one of the two choices is enabled.
            bool hasTinderbox = SectionPage.Character.HasItem("Tinderbox");

            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { hasTinderbox, !hasTinderbox });
        }

        public void ParseSection53(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // Same either/or pattern as section 51, keyed on the Bronze Disc. Section 260 reuses
            // it.
            bool hasItem = SectionPage.Character.HasItem("Bronze Disc");

            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { hasItem, !hasItem });
        }

        public void ParseSection73(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true, true });

            // Duplicate names are separate Item objects, so each can be taken on its own. The
            // potions come from the shared CreateHealingPotion factory with the same arguments.
            List<Item> items = new List<Item>()
            {
                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),

                new Item("Jug of Vinegar", StorageType.Backpack),

                new Item("Candle", StorageType.Backpack),

                Item.CreateHealingPotion(0,"Potion of Laumspur",4),
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
            };

            MarketButton button = new MarketButton(items);

            button.Text = "CHOOSE ITEMS";

            button.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection77(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true });

            List<Item> items = new List<Item>();

            // The bound is recomputed on every pass, but the character's items do not change
            // inside the loop, so it adds max(0, 2 − owned) potions. For example, owning 1 Ashexa
            // adds 1; owning 2 or 3 makes the bound 0 or −1, so nothing is added.
            for(int i = 0; i < 2 - SectionPage.Character.Items.Count(it => it.Name == "Ashexa"); i += 1)
            {
                items.Add(Item.CreateAshexaPotion(true));
            }

            // With nothing left to offer, no market button is inserted at all.
            if (items.Count != 0)
            {
                MarketButton button = new MarketButton(items);

                button.Clicked += SectionPage.Market_Clicked;

                sectionArea.Children.Insert(offSet += 1, button);
            }
        }

        public void ParseSection84(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsItemRemovalSection = true;

            // Targets the item by name and storage. What happens if it is absent is left to
            // RemoveItemClicked.
            RemoveItemButton button = new RemoveItemButton("Phosphor Bomb", StorageType.Backpack);

            button.Text = "ERASE THE PHOSPHOR BOMB";

            button.Clicked += SectionPage.RemoveItemClicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection95(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            bool hasJugOfVinegar = SectionPage.Character.HasItem("Jug of Vinegar");

            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { hasJugOfVinegar, !hasJugOfVinegar });
        }

        /// <summary>
        /// Offers a backpack sacrifice and enables the first two choices from disciplines. The
        /// order matters: the flags are applied after rendering, so NextSectionButtons[0] and [1]
        /// must already exist or the indexer throws.
        /// </summary>
        public void ParseSection103(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // Snapshot taken before rendering; its count alone picks which branch below runs.
            List<Item> items = SectionPage.Character.BackpackObs.ToList();

            // All three choices are rendered disabled here and the first two are then set below by
            // index.
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false, false });

            bool hasElementalism = SectionPage.Character.HasActiveDiscipline(Disciplines.Elementalism);
            // Alchemy counts only with mastery of at least 5, a stricter bar than the discipline
            // checks in section 32.
            bool hasAlchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy) && (int)SectionPage.Character.KaiMasteryLevel >= 5;

            if (items.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;

                ItemRemovalButton button = new ItemRemovalButton(items, new Dictionary<StorageType, int>() { { StorageType.Backpack, 1 } });

                button.Text = "CHOOSE 1 BACKPACK ITEM";

                button.Clicked += SectionPage.ItemRemovalButton_Clicked;

                sectionArea.Children.Insert(offSet += 1, button);

                // With a removal pending, the discipline results go into SecondEnabledState rather
                // than IsEnabled, so the choices keep whatever state rendering gave them for now.
                SectionPage.NextSectionButtons[0].SecondEnabledState = hasElementalism;

                SectionPage.NextSectionButtons[1].SecondEnabledState = hasAlchemy;
            }

            else
            {
                // With an empty backpack there is nothing to remove, so the results are applied
                // straight to IsEnabled.
                SectionPage.NextSectionButtons[0].IsEnabled = hasElementalism;

                SectionPage.NextSectionButtons[1].IsEnabled = hasAlchemy;
            }
        }

        /// <summary>
        /// Records the Andarin Warhammer built by its factory. Section 341 reuses this.
        /// </summary>
        public void ParseSection110(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true });

            ItemButton button = new ItemButton(Item.CreateAndarinWarhammer());

            button.Text = "RECORD THE ANDARIN WARHAMMER";

            button.Clicked += SectionPage.AddItem_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        /// <summary>
        /// Same endurance-then-fight layout as section 25.
        /// </summary>
        public void ParseSection111(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection25(nodes, sectionArea);
        }

        public void ParseSection118(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // The null-conditional makes this false when the character has no KaiWeapon, since a
            // null FightType? never equals Rock.
            bool dualWeaponDefence = SectionPage.Character.KaiWeapon?.KaiWeaponType == FightType.Rock;

            bool hasAlchemy = SectionPage.Character.HasActiveDiscipline(Disciplines.KaiAlchemy) && (int)SectionPage.Character.KaiMasteryLevel >= 5;

            // The third choice is the fallback, open only when neither of the first two applies.
            // With both true, the first two are open and the third is closed.
            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { hasAlchemy, dualWeaponDefence, !hasAlchemy && !dualWeaponDefence });
        }

        public void ParseSection119(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection45(nodes, sectionArea);
        }

        public void ParseSection127(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsFightSection = true;

            // Same rounds pattern as section 45, but with different combat values and 4 rounds
            // before the next section.
            FightButton fightButton = new FightButton("Shom'zaa Agarashi (with spears)", 45, 40, SectionPage.CurrentSection, 0)
            {
                RoundsForNextSection = 4
            };

            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection136(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsFightSection = true;

            FightButton fightButton = new FightButton("Shom'zaa Agarashi Lancer", 44, 30, SectionPage.CurrentSection, 0);

            // A plain fight with evasion allowed for 3, wired to Fight_Clicked; it is not kept in
            // SectionPage.FightButton.
            fightButton.EvasionLength = 3;

            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection138(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true, true });

            // First throws InvalidOperationException if no child has ClassId "SectionText", and
            // the cast throws InvalidCastException if that child is not a Label.
            Label label = (Label)sectionArea.Children.First(l => l.ClassId == "SectionText");

            // Appends the sign's wording to the rendered text instead of adding a new control. It
            // runs after CreateSpecialSection so the label already exists.
            label.Text += "\n Poisonous Gas \n Do Not Enter \n";
	}

        public void ParseSection139(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            // Size 0 and CanBeDropped false are set on this item; sections 53 and 260 later test
            // for it by this exact name.
            Item item = new Item("Bronze Disc", StorageType.Special)
            {
                Description = "Bronze Disc that is stamped with the Drodarin numerals '3–2–1'",
                CanBeDropped = false,
                Size = 0,
            };

            ItemButton button = new ItemButton(item);

            button.Text = "RECORD THE BRONZE DISC";

            button.Clicked += SectionPage.AddItem_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection144(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // A market with one of each weapon plus supplies; the bow is created without
            // ItemStatus.Equip, unlike the other weapons.
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true });

            List<Item> items = new List<Item>()
            {
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Sword
                },

                new Item("Axe", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Axe
                },

                new Item("Spear", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Spear
                },

                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Dagger
                },

                new Item("Meal", StorageType.Backpack),
                new Item("Meal", StorageType.Backpack),

                new Item("Bottle of Bor Brew", StorageType.Backpack),
                new Item("Copper Key", StorageType.Backpack),

                new Item("3 Arrows", StorageType.Special),

                new Item("Bow", StorageType.Weapon)
                {
                    WeaponType = WeaponType.Bow
                },

                Item.CreateQuiver(0),
            };

            MarketButton button = new MarketButton(items);

            button.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection146(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            // The arrow is spent as soon as the section is parsed, before any click, and again on
            // every parse of this section.
            SectionPage.Character.Arrows--;

            SectionPage.IsFightSection = true;

            // This fight is not stored in SectionPage.FightButton and has no round limit.
            FightButton fightButton = new FightButton("Shom'zaa minions", 33, 38, SectionPage.CurrentSection, 0);

            fightButton.Clicked += SectionPage.Fight_Clicked;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection152(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsItemRemovalSection = true;

            RemoveItemButton button = new RemoveItemButton("Jug of Vinegar", StorageType.Backpack);

            button.Text = "ERASE THE JUG OF VINEGAR";

            button.Clicked += SectionPage.RemoveItemClicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection158(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsLoseEnduranceSection = true;

            OddEvenEnduranceLossButton loseEnduranceButton = new OddEvenEnduranceLossButton(1, 2);

            loseEnduranceButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;

            sectionArea.Children.Insert(offSet += 1, loseEnduranceButton);
        }

        public void ParseSection163(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsFightSection = true;

            FightButton fightButton = new FightButton("Shom'zaa Agarashi (with spears)", 40, 40, SectionPage.CurrentSection, 0)
            {
                RoundsForNextSection = 4
            };

            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection165(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // Two arrows are deducted on parse, before the backpack snapshot is taken.
            SectionPage.Character.Arrows -= 2;

            List<Item> backpack = SectionPage.Character.BackpackObs.ToList();

            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { backpack.Count == 0 });

            if (backpack.Count != 0)
            {
                SectionPage.IsItemRemovalSection = true;

                // The allowance is 1 when only one item exists and 2 otherwise. For example, a
                // backpack of 3 allows 2, a backpack of 1 allows 1.
                ItemRemovalButton button = new ItemRemovalButton(backpack, new Dictionary<StorageType, int>() { { StorageType.Backpack, backpack.Count == 1 ? 1 : 2 } });

                button.Text = "CHOOSE 2 BACKPACK ITEMS";

                button.Clicked += SectionPage.ItemRemovalButton_Clicked;

                sectionArea.Children.Insert(offSet += 1, button);
            }
        }

        public void ParseSection167(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true });

            // The two Axe entries are separate objects, so both can be taken.
            List<Item> items = new List<Item>()
            {
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Sword
                },

                new Item("Axe", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Axe
                },

                new Item("Axe", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Axe
                },

                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Dagger
                },

                new Item("Bow", StorageType.Weapon)
                {
                    WeaponType = WeaponType.Bow
                },

                new Item("3 Arrows", StorageType.Special),

                new Item("Tinderbox", StorageType.Backpack),
            };

            MarketButton button = new MarketButton(items);

            button.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection180(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            // Disciplines and DisciplineBonuses are parallel lists matched by position, so
            // GrandHuntmastery maps to +2. The Rope entry adds 1 through ItemBonuses.
            RandomNumberButton button = new RandomNumberButton()
            {
                Disciplines = new List<Disciplines>() { Disciplines.GrandHuntmastery },

                DisciplineBonuses = new List<int>() { 2 },

                ItemBonuses = new Dictionary<string, int>() { { "Rope", 1 } }
            };

            button.Clicked += SectionPage.RandomClicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection184(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            // The bonus is the mastery level minus 2, floored at 0 below. For example, level 5
            // gives 3 and level 1 gives −1, which becomes 0. Section 268 reuses this.
            int modifier = (int)SectionPage.Character.KaiMasteryLevel - 2;

            RandomNumberButton button = new RandomNumberButton()
            {
                Text = "PICK A NUMBER",

                AdditionalModifiers = modifier < 0 ? 0 : modifier
            };

            button.Clicked += SectionPage.RandomClicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection186(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsItemRemovalSection = true;

            ButtonWithPadding button = new ButtonWithPadding
            {
                Text = "REMOVE LAST ITEM FROM BACKPACK"
            };

            // No item is named; DeleteLastBackpackItem_Clicked decides which entry is last.
            button.Clicked += SectionPage.DeleteLastBackpackItem_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection196(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection25(nodes, sectionArea);
        }

        public void ParseSection206(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // The herb check needs mastery of at least 3; the same flag picks the choice and is
            // passed to both potion factories.
            bool herbMastery = SectionPage.Character.HasActiveDiscipline(Disciplines.Herbmastery) && (int)SectionPage.Character.KaiMasteryLevel >= 3;

            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { herbMastery, !herbMastery });

            List<Item> items = new List<Item>()
            {
                Item.CreateAshexaPotion(herbMastery),
                Item.CreateAshexaPotion(herbMastery),
            };

            MarketButton button = new MarketButton(items);

            button.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection208(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection45(nodes, sectionArea);
        }

        public void ParseSection217(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true });

            List<Item> items = new List<Item>();
            
            // Ten separate bottles are offered, so any number up to ten can be taken.
            for (int i = 0; i < 10; i += 1) 
            {
                items.Add(new Item("Bottle of Bor Brew", StorageType.Backpack));
            }

            MarketButton button = new MarketButton(items);

            button.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection223(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            RandomNumberButton button = new RandomNumberButton()
            {
                Disciplines = new List<Disciplines>() { Disciplines.GrandHuntmastery },

                DisciplineBonuses = new List<int>() { 2 },

                AdditionalModifiers = SectionPage.Character.EnduranceCurrent <= 16 ? -2 : 0
            };

            button.Clicked += SectionPage.RandomClicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection228(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection32(nodes, sectionArea);
        }

        public void ParseSection235(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // Takes away arrows and the last two backpack items, and may offer a weapon removal.
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            // Weapons are checked before anything changes; the weapon button is added only when at
            // least one exists.
            bool hasWeapons = SectionPage.Character.WeaponsObs.ToList().Count > 0;

            // Arrows are zeroed on parse, not on click.
            SectionPage.Character.Arrows = 0;

            SectionPage.IsDeleteBackpackItemSection = true;

            // Indices are fixed at parse time from the current count. For example, 5 items give
            // indices 4 and 3, so later backpack changes are not reflected.
            BackpackRemoveButton backpackButton = new BackpackRemoveButton(new List<int>() { SectionPage.Character.BackpackObs.Count - 1, SectionPage.Character.BackpackObs.Count - 2 });

            backpackButton.Text = "REMOVE LAST TWO BACKPACK ITEMS AND ARROWS";

            backpackButton.Clicked += SectionPage.DeleteBackpackItems_Clicked;

            sectionArea.Children.Insert(offSet += 1, backpackButton);

            if (hasWeapons)
            {
                SectionPage.IsWeaponRemovalSection = true;

                ButtonWithPadding weaponButton = new ButtonWithPadding
                {
                    Text = "CHOOSE 1 WEAPON"
                };

                weaponButton.Clicked += SectionPage.RemoveWeapon_Clicked;

                // Inserted after the backpack button because offSet was already advanced by that
                // insert.
                sectionArea.Children.Insert(offSet += 1, weaponButton);
            }
        }

        public void ParseSection238(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true });

            // Both the Quiver factory item and the loose arrows are offered alongside the weapons.
            List<Item> items = new List<Item>()
            {
                new Item("Warhammer", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Warhammer
                },

                new Item("Quarterstaff", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Quarterstaff
                },

                new Item("Spear", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Spear
                },

                new Item("Axe", StorageType.Weapon, ItemStatus.Equip)
                {
                    WeaponType = WeaponType.Axe
                },

                new Item("Bow", StorageType.Weapon)
                {
                    WeaponType = WeaponType.Bow
                },

                new Item("6 Arrows", StorageType.Special),

                Item.CreateQuiver(0),
            };

            MarketButton button = new MarketButton(items);

            button.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection243(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            bool magiMagic = SectionPage.Character.HasActiveDiscipline(Disciplines.MagiMagic);

            bool hasBow = SectionPage.Character.Items.Any(i => i.IsBow() && !i.IsConfiscated) && SectionPage.Character.Arrows != 0;

            bool hasArrowSkill = (int)SectionPage.Character.KaiMasteryLevel >= 4;

            // Unlike section 32, this is a strict either/or on the single arrow condition.
            bool arrows = magiMagic && hasBow && hasArrowSkill;

            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { arrows, !arrows });

            // As in section 32, UseArrow is set on the first choice whether or not it was enabled.
            SectionPage.NextSectionButtons.ElementAt(0).UseArrow = true;
        }

        public void ParseSection250(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            bool assim = SectionPage.Character.HasActiveDiscipline(Disciplines.Assimilance);

            bool hasBomb = SectionPage.Character.HasItem("Phosphor Bomb");

            bool hasHighKaiMastery = (int)SectionPage.Character.KaiMasteryLevel >= 4;

            // Three flags: the bomb, Assimilance together with mastery of at least 4, and an
            // always-open third choice.
            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { hasBomb, assim && hasHighKaiMastery, true });
        }

        public void ParseSection251(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection32(nodes, sectionArea);
        }

        public void ParseSection260(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection53(nodes, sectionArea);
        }

        public void ParseSection262(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsLoseEnduranceSection = true;

            // The loss amounts are passed in the same order as in sections 48 and 158.
            OddEvenEnduranceLossButton loseEnduranceButton = new OddEvenEnduranceLossButton(4, 2);

            loseEnduranceButton.Clicked += SectionPage.OddEvenEnduranceLoss_Clicked;

            sectionArea.Children.Insert(offSet += 1, loseEnduranceButton);
        }

        public void ParseSection268(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection184(nodes, sectionArea);
        }

        public void ParseSection292(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsFightSection = true;

            FightButton fightButton = new FightButton("Shom'zaa Agarashi (with spears)", 42, 40, SectionPage.CurrentSection, 0)
            {
                RoundsForNextSection = 4
            };

            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection293(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsLoseEnduranceSection = true;

            // Same shape as section 25, but with a loss of 4; the fight is created disabled
            // through the initializer instead.
            LoseEnduranceButton loseEnduranceButton = new LoseEnduranceButton(4);

            loseEnduranceButton.Clicked += SectionPage.LoseEnduranceClicked;

            sectionArea.Children.Insert(offSet += 1, loseEnduranceButton);

            SectionPage.IsFightSection = true;

            FightButton fightButton = new FightButton("Shom'zaa Agarashi", 40, 30, SectionPage.CurrentSection, 0)
            {
                IsEnabled = false,

                RoundsForNextSection = 3
            };

            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection294(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // The Sun-crystal is removed while the section is built, before its choices are
            // rendered.
            SectionPage.Character.RemoveItem("Sun-crystal");

            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true, true });
        }

        public void ParseSection295(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            // Any non-confiscated item with ItemStatus.Music opens the first choice; otherwise
            // only the second is open.
            bool hasItem = SectionPage.Character.Items.Any(i => !i.IsConfiscated && i.ItemStatus == ItemStatus.Music);

            SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { hasItem, !hasItem });
        }

        public void ParseSection298(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            SectionPage.IsItemRemovalSection = true;

            // The Jug of Vinegar is removed first; the fight below is created disabled and stored
            // on the page.
            RemoveItemButton removeButton = new RemoveItemButton("Jug of Vinegar", StorageType.Backpack);

            removeButton.Text = "ERASE THE JUG OF VINEGAR";

            removeButton.Clicked += SectionPage.RemoveItemClicked;

            sectionArea.Children.Insert(offSet += 1, removeButton);

            SectionPage.IsFightSection = true;

            // Uses the two-bool overload with true, false; section 27 passes true, true.
            FightButton fightButton = new FightButton("Giant Steamspider", 48, 45, true, false, SectionPage.CurrentSection)
            {
                IsEnabled = false
            };

            fightButton.Clicked += SectionPage.Fight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection299(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection27(nodes, sectionArea);
        }

        public void ParseSection315(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false });

            // Restores 5 endurance and also offers a meal, both placed after the rendered text in
            // that order.
            RestoreEnduranceButton restoreEnduranceButton = new RestoreEnduranceButton(5);

            restoreEnduranceButton.Clicked += SectionPage.RestoreEnduranceClicked;

            sectionArea.Children.Insert(offSet += 1, restoreEnduranceButton);

            SectionPage.IsMealSection = true;

            ButtonWithPadding button = new ButtonWithPadding
            {
                Text = "EAT A MEAL"
            };

            button.Clicked += SectionPage.MealClicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection316(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            SectionPage.IsFightSection = true;

            // Another 4-round fight, stored on SectionPage.FightButton like the other rounds
            // fights.
            FightButton fightButton = new FightButton("Shom'zaa Agarashi (with Drodarin battle-axes)", 44, 32, SectionPage.CurrentSection, 0)
            {
                RoundsForNextSection = 4
            };

            fightButton.Clicked += SectionPage.RoundsFight_Clicked;

            SectionPage.FightButton = fightButton;

            sectionArea.Children.Insert(offSet += 1, fightButton);
        }

        public void ParseSection323(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { false, false });

            // A Special item with Size 0 that cannot be dropped, recorded through AddItem_Clicked.
            Item item = new Item("Andarin Bloodstone", StorageType.Special)
            {
                Description = "Colours of the amulet will deepen as you draw closer to Andarin's sons.",
                CanBeDropped = false,
                Size = 0
            };

            ItemButton button = new ItemButton(item);

            button.Text = "RECORD THE ANDARIN BLOODSTONE";

            button.Clicked += SectionPage.AddItem_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection330(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true });

            // All three goods come from dedicated Item factories; this section adds no plain
            // items.
            List<Item> items = new List<Item>()
            {
                Item.CreateKorliniumChainmailVest(),
                Item.CreateDrodarinBagOfHolding(),
                Item.CreateSunderer()
            };

            MarketButton button = new MarketButton(items);

            button.Clicked += SectionPage.Market_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection332(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection37(nodes, sectionArea);
        }

        public void ParseSection341(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection110(nodes, sectionArea);
        }

        public void ParseSection342(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection45(nodes, sectionArea);
        }

        public void ParseSection345(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            int offSet = SectionParser.CreateSpecialSection(nodes, sectionArea, new List<bool>() { true, true });

            // Unlike the other recorded items, this one goes to the Backpack and keeps the
            // constructor's defaults; section 250 checks for it by this name.
            Item item = new Item("Phosphor Bomb", StorageType.Backpack);

            ItemButton button = new ItemButton(item);

            button.Text = "RECORD THE PHOSPHOR BOMB";

            button.Clicked += SectionPage.AddItem_Clicked;

            sectionArea.Children.Insert(offSet += 1, button);
        }

        public void ParseSection348(IEnumerable<HtmlNode> nodes, StackLayout sectionArea)
        {
            ParseSection45(nodes, sectionArea);
        }
    }
}
