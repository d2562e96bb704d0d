/*
 * Builds the interactive parts of special sections whose visits are stored in the character's
 * history as "9-<section>". Each ParseSectionN first passes the section's HTML nodes, the
 * StackLayout and a list of flags to SectionParser.CreateSpecialSection. It then inserts markets,
 * fights, endurance changes, item records or payments right after the index that call returns, and
 * wires each one to a handler on SectionPage. Many sections reuse another section's method or the
 * shared gold-payment helper. Exits are steered by writing IsEnabled or SecondEnabledState on
 * SectionPage.NextSectionButtons, often as complementary flags. Shared state lives on the
 * Character (history, wagered gold, items), plus six visit flags loaded from history in the
 * constructor and updated by paired shop sections.
 */
using HtmlAgilityPack;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.UIL.Pages;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Forms;
using Environment = System.Environment;

namespace LoneWolf.Droid.BL.SpecialSections
{
    public class SpecialSectionsBook9 : ISpecialSections
    {
        /// <summary>
        /// The character taken from the page in the constructor. Methods read and change this one
        /// object: its history, coins, stake and items. Some methods reach the character through
        /// SectionPage.Character instead.
        /// </summary>
        private readonly Character _character;
        /// <summary>
        /// Visit flags for three pairs of shop sections. Section 45 sets _hopdaiVisited and passes
        /// !_xiongVisited as its first flag, and section 124 does the reverse. Sections 71 and 245
        /// pair _quiLingVisited with _shenVisited, and sections 13 and 325 pair _shauZauVisited
        /// with _zianZuVisited. Visiting one shop therefore changes how its partner is built.
        /// </summary>
        private bool _xiongVisited;
        private bool _hopdaiVisited;
        private bool _quiLingVisited;
        private bool _shenVisited;
        private bool _zianZuVisited;
        private bool _shauZauVisited;

        /// <summary>
        /// The page that owns the section UI. Every method here writes its NextSectionButtons and
        /// section-type flags, or wires buttons to its click handlers.
        /// </summary>
        public SectionPage SectionPage { get; set; }
        /// <summary>
        /// Its CreateSpecialSection takes the section's nodes, the layout and a flag list, and
        /// returns the child index after which each method inserts its own controls.
        /// </summary>
        public SectionParser SectionParser { get; set; }
        /// <summary>
        /// Filled once in the constructor from GetKaiWeaponBonuses. The public setter lets other
        /// code replace the whole map later.
        /// </summary>
        public Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// Huntmastery bonus does not apply to final Huntmistres fight because the Bowman defeated her hiding spot
        /// </summary>
        public static HashSet<int> HuntmasteryUnusable
        {
            // Allocates a new one-element set on every read, so a caller that adds or removes
            // values changes only the set it received.
            get
            {
                return new HashSet<int>() { 55 };
            }
        }

        /// <summary>
        /// The 2D table of random numbers containing 10 random numbers in each row
        /// </summary>
        public static int[,] RandomNumberTable
        {
            // Allocates a new 10 by 10 array on every read, indexed [row, column] with both
            // indices running 0 to 9. Every entry is a single digit from 0 to 9. Because each read
            // gets its own array, a caller can write into the result without affecting later
            // reads.
            get
            {
                return new[,]
                {
                    {4, 9, 3, 1, 6, 2, 4, 7, 8, 0},
                    {1, 9, 0, 4, 7, 6, 8, 1, 2, 5},
                    {9, 5, 3, 0, 7, 8, 4, 6, 1, 3},
                    {6, 1, 7, 6, 9, 5, 0, 2, 4, 3},
                    {1, 2, 9, 4, 7, 6, 0, 3, 5, 8},
                    {2, 4, 3, 1, 8, 4, 7, 2, 0, 5},
                    {7, 4, 6, 1, 9, 8, 3, 4, 1, 0},
                    {4, 0, 1, 7, 8, 6, 9, 0, 3, 5},
                    {8, 8, 4, 5, 2, 4, 9, 6, 1, 7},
                    {8, 7, 3, 3, 3, 4, 1, 5, 6, 0}
                };
            }
        }
        /// <summary>
        /// Stores the page and parser, builds the bonus map, and then derives each visit flag from
        /// the character's section history. The key "9-45" is the one that matches ParseSection45,
        /// which also sets _hopdaiVisited, and the other five keys follow the same pattern. A
        /// freshly built instance therefore already reflects shops visited earlier.
        /// </summary>
        public SpecialSectionsBook9(SectionPage sectionPage, SectionParser sectionParser)
        {
            SectionPage = sectionPage;
            SectionParser = sectionParser;
            KaiWeaponBonuses = GetKaiWeaponBonuses();

            // _character must be assigned before the six history checks below, because they all
            // read _character.SectionHistory. Moved above this line, they would dereference a null
            // field.
            _character = sectionPage.Character;
            _hopdaiVisited = _character.SectionHistory.Contains("9-45");
            _xiongVisited = _character.SectionHistory.Contains("9-124");
            _quiLingVisited = _character.SectionHistory.Contains("9-71");
            _shenVisited = _character.SectionHistory.Contains("9-245");
            _zianZuVisited = _character.SectionHistory.Contains("9-325");
            _shauZauVisited = _character.SectionHistory.Contains("9-13");

        }

        /// <summary>
        /// Returns the dictionary of Kai weapon bonuses.
        /// </summary>
        private static Dictionary<FightType, HashSet<int>> GetKaiWeaponBonuses()
        {
            // Each fight type maps to a set of integers, and one value may appear under several
            // types. For example, 307 is under both Fist and Dagger, and 230, 319, 51 and 2 are
            // under Dagger, AllWeapons and Mindblast. AllWeapons and Mindblast hold identical
            // sets. Fight types not listed have no key, so the dictionary indexer throws
            // KeyNotFoundException for them, and a lookup needs TryGetValue or ContainsKey.
            return new Dictionary<FightType, HashSet<int>>()
            {
                {
                    FightType.Fist, new HashSet<int>()
                    {
                        23, 307, 268, 242
                    }
                },
                {
                    FightType.Dagger, new HashSet<int>()
                    {
                        262, 54, 174, 307, 207, 28, 150, 230, 319, 51, 2
                    }
                },
                {
                    FightType.AllWeapons, new HashSet<int>()
                    {
                        230, 319, 51, 2, 100
                    }
                },
                {
                    FightType.Mindblast, new HashSet<int>()
                    {
                        230, 319, 51, 2, 100
                    }
                },
            };
        }
        /// <summary>
        /// Shared by sections that ask for a payment. It finds which of crowns or rens can cover
        /// goldToPay, and if at least one can, it opens button 0 with that amount and currency
        /// list. Button 1 opens when nothing can pay or when payment is optional. With mustPay true
        /// and goldToPay 1 (section 94), a character who can pay sees only button 0 and one who
        /// cannot sees only button 1. With mustPay false (sections 39 and 303), button 1 is always
        /// open.
        /// </summary>
        private void CreateGoldPaymentChoiceSection(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea, int goldToPay, bool mustPay = false)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            List<string> currenciesCanPayIn = CurrencyHelper.CanPayInCurrenciesString(_character, goldToPay, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens });

            if (currenciesCanPayIn.Count != 0)
            {
                // The amount and the list of currencies that can pay are stored on the button
                // together with enabling it, so the button holds both what it costs and what may
                // be used.
                SectionPage.NextSectionButtons[0].IsEnabled = true;
                SectionPage.NextSectionButtons[0].GoldToPay = goldToPay;
                SectionPage.NextSectionButtons[0].CanPayInCurrencies = currenciesCanPayIn;
            }

            // The two conditions overlap only when nothing can pay. When payment is both possible
            // and optional, both exits end up enabled.
            if (currenciesCanPayIn.Count == 0 || !mustPay)
            {
                SectionPage.NextSectionButtons[1].IsEnabled = true;
            }
        }

        /// <summary>
        /// Section 1 records the tracker gem with CanBeDropped false, so it stays in the special
        /// items. Section 79 and section 123 later offer a button that erases it. The exit depends
        /// on two conditions together: Elementalism must be active and the Kai mastery level must
        /// be at least Fourth.
        /// </summary>
        public void ParseSection1(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            ItemButton recordTrackerGemBtn = new ItemButton(new Item("Tracker-Gem", StorageType.Special)
            {
                Description =
                    "Tracker-gem, kindly provided by Sage Chastan. You keep it in its leather satchel which you wear slung over your right shoulder and around your body, so that the satchel rests on your left hip.",
                CanBeDropped = false
            })
            { Text = "RECORD THE TRACKER-GEM" };
            recordTrackerGemBtn.Clicked += SectionPage.AddItem_Clicked;
            // The pre-increment places the button directly after the index CreateSpecialSection
            // returned. Each later ++heightElements in a method puts the next control after the
            // previous one, so controls appear on screen in the order the code inserts them. Every
            // method here follows this pattern.
            sectionArea.Children.Insert(++heightElements, recordTrackerGemBtn);

            bool isElementalismSuccessful = _character.HasActiveDiscipline(Disciplines.Elementalism) &&
                                       _character.KaiMasteryLevel >= KaiMasteryLevel.Fourth;
            // The two flags are complementary, so only one exit carries a true SecondEnabledState.
            // For example, Elementalism at Third mastery gives button 0 false and button 1 true.
            SectionPage.NextSectionButtons[0].SecondEnabledState = isElementalismSuccessful;
            SectionPage.NextSectionButtons[1].SecondEnabledState = !isElementalismSuccessful;
        }

        /// <summary>
        /// Section 12 (and section 320) pays out double the stake. With 5 crowns wagered, the
        /// button adds 10 and reads "ADD 10 GOLD CROWNS". Only crowns are listed as the currency.
        /// </summary>
        public void ParseSection12(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool>() { true });

            var changeGoldBtn = new ChangeGoldButton(_character.GoldCrownsWagered * 2,
                new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns })
            { Text = $"ADD {_character.GoldCrownsWagered * 2} GOLD CROWNS" };
            changeGoldBtn.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++heightElements, changeGoldBtn);

            // The stake is cleared only after the button has been built, because the doubled
            // amount was computed and passed to its constructor as a plain int. Moving this line
            // above the constructor would build a button that adds 0.
            _character.GoldCrownsWagered = 0;
        }

        /// <summary>
        /// Section 13 sets its own flag before building anything and passes !_zianZuVisited as the
        /// first flag. Section 325 later reads _shauZauVisited to decide its first exit.
        /// </summary>
        public void ParseSection13(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            _shauZauVisited = true;

            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> {!_zianZuVisited, true });

            // Seven items are for sale in crowns or rens. The healing potion comes from
            // Item.CreateHealingPotion with its own price and name, unlike the plain Items next to
            // it.
            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                new Item {Name =  "4 Candles", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name =  "Lantern", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name =  "Manacles (with two keys)", StorageType = StorageType.Backpack, Price = 3},
                new Item {Name =  "Whetstone", StorageType = StorageType.Backpack, Price = 3},
                new Item {Name =  "Rope (50 ft. length)", StorageType = StorageType.Backpack, Price = 3},
                Item.CreateHealingPotion(price: 4, name: "Potion of Laumspur"),
                new Item {Name = "Compass", StorageType = StorageType.Backpack, Price = 5},
            }) {UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }};

            // Sale candidates are every backpack item that is not confiscated. ToList copies them
            // into a list when the section is built. The dictionary prices backpack items at 10,
            // counted in rens as set by PricesCurrency.
            var sellItemsBtn = new ItemRemovalButton(_character.BackpackObs.Where(i => !i.IsConfiscated).ToList(), null,
                new Dictionary<StorageType, int> { { StorageType.Backpack, 10 } }, null)
            { PricesCurrency = CurrencyTypes.Rens, Text = "SELL ITEMS" };

            // The sell button is never inserted into the layout itself. It is attached to the
            // market as SellButton, and only the market button is inserted and wired to
            // Market_Clicked.
            buyItemsForBtn.SellButton = sellItemsBtn;
            buyItemsForBtn.Text = "BUY AND SELL ITEMS";
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }

        /// <summary>
        /// Section 15 gives the whole stake back and records the Samor Queen. Section 128 removes
        /// that item on load, and section 179 checks for it with HasItem, so the name must match
        /// exactly in all three places.
        /// </summary>
        public void ParseSection15(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            // The stake must be read before it is zeroed. Swapping these two lines would add 0
            // crowns, and a later section reading GoldCrownsWagered sees 0 either way.
            _character.ChangeCoinsAmmount(_character.GoldCrownsWagered, CurrencyTypes.GoldCrowns);
            _character.GoldCrownsWagered = 0;

            ItemButton recordSamorBtn = new ItemButton(new Item("Samor Queen", StorageType.Special) { Description = "A playing piece from a samor set, an exquisitely carved queen made of ivory and inlaid with gold." }) { Text = "RECORD THE SAMOR QUEEN" };
            recordSamorBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordSamorBtn);
        }

        /// <summary>
        /// Section 22 passes the KaiScreen check as its only flag. With KaiScreen active, no button
        /// is added. Without it, the page is marked as a lose-endurance section and a 1-point loss
        /// button is inserted.
        /// </summary>
        public void ParseSection22(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool isScreenDiscipline = _character.HasActiveDiscipline(Disciplines.KaiScreen);
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { isScreenDiscipline });

            if (!isScreenDiscipline)
            {
                SectionPage.IsLoseEnduranceSection = true;
                var loseEnduranceBtn1 = new LoseEnduranceButton(1);
                loseEnduranceBtn1.Clicked += SectionPage.LoseEnduranceClicked;
                sectionArea.Children.Insert(++heightElements, loseEnduranceBtn1);
            }
        }

        /// <summary>
        /// Same pattern as section 22, but with GrandNexus as the deciding discipline and a 2-point
        /// loss.
        /// </summary>
        public void ParseSection24(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool hasGrandNexus = _character.HasActiveDiscipline(Disciplines.GrandNexus);
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasGrandNexus });

            if (!hasGrandNexus)
            {
                SectionPage.IsLoseEnduranceSection = true;
                var loseEnduranceBtn2 = new LoseEnduranceButton(2);
                loseEnduranceBtn2.Clicked += SectionPage.LoseEnduranceClicked;
                sectionArea.Children.Insert(++heightElements, loseEnduranceBtn2);
            }
        }

        /// <summary>
        /// Splits readers into three tiers by Kai mastery, using the enum's ordering with &gt;=.
        /// Mastery at Seventh gives {true, false, false}, Eigth or above gives {false, true,
        /// false}, and anything lower gives {false, false, true}. The !isHuntmastery term is needed
        /// because Eigth also satisfies &gt;= Seventh; without it, the first two flags would both
        /// be true.
        /// </summary>
        public void ParseSection25(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool isTashaDisc = _character.KaiMasteryLevel >= KaiMasteryLevel.Seventh;
            bool isHuntmastery = _character.KaiMasteryLevel >= KaiMasteryLevel.Eigth;

            SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { isTashaDisc && !isHuntmastery, isHuntmastery, !isTashaDisc && !isHuntmastery });

            // The exits are then rewired so that button 0 leads to sect51.htm and button 1 to
            // sect319.htm. Each label is patched by string replacement: a label on button 0
            // containing "319" becomes "51". Replace changes every occurrence, so any other "51"
            // in button 1's label also becomes "319".
            SectionPage.NextSectionButtons[0].NextSection = "sect51.htm";
            SectionPage.NextSectionButtons[0].Text = SectionPage.NextSectionButtons[0].Text.Replace("319", "51");

            SectionPage.NextSectionButtons[1].NextSection = "sect319.htm";
            SectionPage.NextSectionButtons[1].Text = SectionPage.NextSectionButtons[1].Text.Replace("51", "319");
        }

        /// <summary>
        /// Section 32 marks the page as deleting backpack items and inserts one button for the
        /// second and third items.
        /// </summary>
        public void ParseSection32(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsDeleteBackpackItemSection = true;
            // Indices are listed highest first and, as the label shows, count from zero: 2 is the
            // third item and 1 the second. Sections 79, 123 and 315 list their indices in the same
            // descending order.
            var deleteBackpackItemsBtn = new BackpackRemoveButton(new List<int> { 2, 1 })
            {
                Text = $"REMOVE SECOND AND THIRD BACKPACK ITEM"
            };
            deleteBackpackItemsBtn.Clicked += SectionPage.DeleteBackpackItems_Clicked;
            sectionArea.Children.Insert(++heightElements, deleteBackpackItemsBtn);
        }

        /// <summary>
        /// Section 33 (and section 172) charges 10 crowns. CanPayInCurrencies decides, when the
        /// section is built, which currencies the button may take. The label equates 10 crowns with
        /// 100 rens. The amount is negative because ChangeGoldButton carries a signed change, as
        /// the positive payouts in sections 12 and 41 show.
        /// </summary>
        public void ParseSection33(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsGoldSection = true;
            var eraseGoldBtn = new ChangeGoldButton(-10, CurrencyHelper.CanPayInCurrencies(_character, 10, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens })) { Text = "ERASE 10 GOLD CROWNS OR 100 RENS" };
            eraseGoldBtn.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++heightElements, eraseGoldBtn);

        }

        /// <summary>
        /// Section 35 always inserts a 4-point loss. It then chooses the exit by whether a "Potion
        /// of Tazheng" is carried, using complementary SecondEnabledState flags.
        /// </summary>
        public void ParseSection35(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {

            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn4 = new LoseEnduranceButton(4);
            loseEnduranceBtn4.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn4);

            bool hasTazhengPotion = SectionPage.Character.HasItem("Potion of Tazheng");
            SectionPage.NextSectionButtons[0].SecondEnabledState = hasTazhengPotion;
            SectionPage.NextSectionButtons[1].SecondEnabledState = !hasTazhengPotion;
        }

        /// <summary>
        /// Section 36 records the consulate pass. Sections 155, 212 and 289 test for it with
        /// HasItem("Durenese Consulate Pass"), so the name here must stay character-for-character
        /// equal to that string.
        /// </summary>
        public void ParseSection36(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            ItemButton recordPassBtn = new ItemButton(new Item("Durenese Consulate Pass", StorageType.Special) { Description = "A wooden rectangular pass. It is engraved with the consulate emblem and inlaid with silver numerals that you are unable to decipher." }) { Text = "RECORD THE DURENESE CONSULATE PASS" };
            recordPassBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordPassBtn);
        }

        /// <summary>
        /// Section 37 (and sections 81 and 117) inserts a random endurance loss with IsZeroTen set.
        /// KaiScreen is paired with -2 in DisciplineModifiers, the only discipline entry given.
        /// </summary>
        public void ParseSection37(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;

            // The modifier map is built per button, so changing it here affects only sections 37,
            // 81 and 117, not section 88 or 323.
            var loseEnduranceBtn = new RandomEnduranceLossButton { IsZeroTen = true, DisciplineModifiers = new Dictionary<Disciplines, int>() { { Disciplines.KaiScreen, -2 } } };
            loseEnduranceBtn.Clicked += SectionPage.RandomEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);
        }

        /// <summary>
        /// Section 38 offers a meal and a potion market. The stock and prices match sections 200
        /// and 339 exactly, so a price change must be made in both methods.
        /// </summary>
        public void ParseSection38(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsMealSection = true;
            var eatMealBtn = new ButtonWithPadding { Text = "EAT A MEAL" };
            eatMealBtn.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++heightElements, eatMealBtn);

            var buyItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreateHealingPotion(price: 5, name: "Potion of Laumspur"),
                Item.CreatePotionTazheng(price: 6),
                Item.CreateSabitoRoot(price: 8),
                Item.CreatePotionOfKarmo(price: 12)
            }) {UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "BUY ITEMS"};

            buyItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsBtn);
        }

        /// <summary>
        /// Section 39 (and sections 191, 215 and 345) asks for 2 crowns or rens. Payment is
        /// optional, so the second exit is always open.
        /// </summary>
        public void ParseSection39(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            CreateGoldPaymentChoiceSection(enumerable, sectionArea, 2);
        }

        /// <summary>
        /// Section 41 pays three times the stake: 4 crowns wagered gives a button that adds 12. As
        /// in section 12, the stake is zeroed only after the button has been built.
        /// </summary>
        public void ParseSection41(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, true });

            var addCrownsBtn = new ChangeGoldButton(_character.GoldCrownsWagered * 3,
                new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns })
            { Text = $"ADD {_character.GoldCrownsWagered * 3} GOLD CROWNS" };
            addCrownsBtn.Clicked += SectionPage.ChangeGold_Clicked;
            sectionArea.Children.Insert(++heightElements, addCrownsBtn);

            _character.GoldCrownsWagered = 0;
        }

        /// <summary>
        /// Section 42 is an Eye of Agarash drain: 1 point with KaiScreen active, otherwise 4, the
        /// rule the item description from section 192 states. The discipline is tested twice, once
        /// for the amount and once for the label, so both expressions must change together. Section
        /// 150 repeats the same expression.
        /// </summary>
        public void ParseSection42(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            // IsEyeOfAgarashDrain is set on the button itself, while the page flag is the ordinary
            // IsLoseEnduranceSection.
            var loseEnduranceBtn = new LoseEnduranceButton(SectionPage.Character.HasActiveDiscipline(Disciplines.KaiScreen) ? 1 : 4) { Text = $"LOSE {(SectionPage.Character.HasActiveDiscipline(Disciplines.KaiScreen) ? 1 : 4)} ENDURANCE", IsEyeOfAgarashDrain = true};
            loseEnduranceBtn.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);

        }

        /// <summary>
        /// Section 43 sells four potions for crowns or rens. Unlike sections 13 and 45, no sell
        /// button is attached.
        /// </summary>
        public void ParseSection43(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, true });

            var buyItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreateHealingPotion(price: 4, name: "Potion of Laumspur"),
                Item.CreateCombatSkillPotion(price: 5),
                Item.CreatePotionOfMalavan(price: 6),
                Item.CreateSabitoRoot(price: 10)
            }) { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "BUY ITEMS" };

            buyItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsBtn);

        }

        /// <summary>
        /// Section 45 is the partner of section 124: it sets _hopdaiVisited and passes
        /// !_xiongVisited as the first flag. Its sale list is a snapshot of non-confiscated
        /// backpack items priced at 10 rens, as in section 13.
        /// </summary>
        public void ParseSection45(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            _hopdaiVisited = true;
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { !_xiongVisited, true });

            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                new Item {Name = "Mortar & Pestle", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Lantern", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Chisel", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Hammer", StorageType = StorageType.Backpack, Price = 3},
                new Item {Name = "Rope (50 ft. length)", StorageType = StorageType.Backpack, Price = 3},
                Item.CreateHealingPotion(price: 4, name: "Potion of Laumspur"),
                new Item {Name = "Small Telescope", StorageType = StorageType.Backpack, Price = 6}
            })
            { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens } };

            var sellItemsBtn = new ItemRemovalButton(_character.BackpackObs.Where(i => !i.IsConfiscated).ToList(), null,
                new Dictionary<StorageType, int> { { StorageType.Backpack, 10 } }, null)
            { PricesCurrency = CurrencyTypes.Rens, Text = "SELL ITEMS" };

            buyItemsForBtn.SellButton = sellItemsBtn;
            buyItemsForBtn.Text = "BUY AND SELL ITEMS";
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }

        /// <summary>
        /// Section 48 (and section 194) starts a fight with the Doomwolf. It uses
        /// SingleRoundFight_Clicked, where most fights use Fight_Clicked. The button is also stored
        /// on SectionPage.FightButton, which makes it reachable from the page after this method
        /// returns.
        /// </summary>
        public void ParseSection48(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            var fightBtn = new FightButton("Doomwolf", 30, 26, SectionPage.CurrentSection);
            fightBtn.Clicked += SectionPage.SingleRoundFight_Clicked;
            sectionArea.Children.Insert(++heightElements, fightBtn);

            SectionPage.FightButton = fightBtn;
        }

        /// <summary>
        /// Section 54 flags the page as both a lose-endurance and a fight section. It inserts a
        /// fixed 2-point loss and then a fight with the Nagah Ghoul. The fight button is created
        /// disabled, and nothing in this method enables it.
        /// </summary>
        public void ParseSection54(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn = new LoseEnduranceButton(2);
            loseEnduranceBtn.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);

            SectionPage.IsFightSection = true;
            var fightBtn = new FightButton("Nagah Ghoul", 38, 38, SectionPage.CurrentSection) { IsEnabled = false };
            fightBtn.Clicked += SectionPage.Fight_Clicked;
            SectionPage.FightButton = fightBtn;
            sectionArea.Children.Insert(++heightElements, fightBtn);
        }

        /// <summary>
        /// Section 55 only offers a meal. Its two flags are both false, and 55 is also the single
        /// value in HuntmasteryUnusable.
        /// </summary>
        public void ParseSection55(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsMealSection = true;
            var mealBtn = new ButtonWithPadding { Text = "EAT A MEAL" };
            mealBtn.Clicked += SectionPage.MealClicked;
            sectionArea.Children.Insert(++heightElements, mealBtn);
        }

        /// <summary>
        /// Section 57 (and section 75) removes one random backpack item through
        /// SectionPage.RandomItemLoss. The choice of item is left to that handler.
        /// </summary>
        public void ParseSection57(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsDeleteBackpackItemSection = true;
            var removeItemBtn = new ButtonWithPadding { Text = "REMOVE RANDOM BACKPACK ITEM" };
            removeItemBtn.Clicked += SectionPage.RandomItemLoss;
            sectionArea.Children.Insert(++heightElements, removeItemBtn);
        }
        /// <summary>
        /// Section 61 restores endurance by the gap to the base value. With EnduranceBaseCurrent 30
        /// and EnduranceCurrent 22, the button restores 8. The amount is fixed when the section is
        /// built, so it is 0 at full endurance, and later changes are not reflected. Section 135
        /// uses the same calculation.
        /// </summary>
        public void ParseSection61(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {

            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            var restoreEnduranceBtn = new RestoreEnduranceButton(SectionPage.Character.EnduranceBaseCurrent - SectionPage.Character.EnduranceCurrent) { Text = "RESTORE ENDURANCE TO ITS ORIGINAL SCORE" };
            restoreEnduranceBtn.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, restoreEnduranceBtn);
        }

        /// <summary>
        /// Section 62 (and section 314) hides a riddle until its timer starts. It lifts three
        /// paragraphs out of the node list, keeps their text for the RiddleButton, and puts a
        /// single placeholder in their place before the page is built. The list must hold at least
        /// seven nodes, because GetRange(4, 3) throws ArgumentException when fewer remain after
        /// index 4.
        /// </summary>
        public void ParseSection62(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            List<HtmlNode> sectionNodes = enumerable.ToList();

            // The nodes at indexes 4, 5 and 6 are taken. GetRange returns a new list, but the
            // nodes in it are the same HtmlNode objects held in sectionNodes.
            var riddleNodes = sectionNodes.GetRange(4, 3);
            foreach (var m in riddleNodes)
            {
                // Only the first sup element inside each paragraph is removed, so a second one
                // would stay in InnerText. Remove detaches the node from its parent, which changes
                // the shared HTML tree, not a copy.
                List<HtmlNode> supNodes = m.Descendants("sup").ToList();
                if (supNodes.Count != 0)
                {
                    supNodes.ElementAt(0).Remove();
                }
            }
            // Paragraphs are joined with a blank line and entity-decoded, because InnerText keeps
            // HTML entities such as &amp;.
            string riddleText = string.Join(Environment.NewLine + Environment.NewLine, riddleNodes.Select(m => WebUtility.HtmlDecode(m.InnerText)));
            // The riddle nodes are removed only after their text was read, and one placeholder is
            // inserted at index 4. The list ends up two shorter: ten nodes become eight.
            sectionNodes.RemoveRange(4, 3);
            sectionNodes.Insert(4, HtmlNode.CreateNode("(THE TEXT OF THE RIDDLE WILL APPEAR AFTER STARTING THE TIMER)"));

            int heightElements = SectionParser.CreateSpecialSection(sectionNodes, sectionArea,
                new List<bool> { true, false });

            // The wager entry and timer appear only when belt pouch space differs from capacity by
            // more than 0.09, a tolerance for floating-point comparison. When space remaining
            // equals capacity, the difference is 0 and nothing is inserted after the text.
            if(Math.Abs(_character.BeltPouchSpaceRemaining - Character.BeltPouchCapacity) > .09) { 
            sectionArea.Children.Insert(++heightElements,
                SectionPage.CreateEntryLayout(EntryLayoutType.Wager));
            // The timer button is created disabled and stored on SectionPage.RiddleButton, so page
            // code can reach it. This method never enables it.
            var startTimerBtn = new RiddleButton(riddleText, true, 120, 12) { Text = "START THE TIMER", IsEnabled = false };
            startTimerBtn.Clicked += SectionPage.Riddle_Clicked;
            SectionPage.RiddleButton = startTimerBtn;
            sectionArea.Children.Insert(++heightElements, startTimerBtn);
        }
        }

        /// <summary>
        /// Section 71 is the partner of section 245: it sets _quiLingVisited and passes
        /// !_shenVisited as the first flag. Section 325 calls this method and then overrides part
        /// of what it set. The weapon list and the extra {50, 1} list match section 124.
        /// </summary>
        public void ParseSection71(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            _quiLingVisited = true;

            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { !_shenVisited, true });

            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) {Price = 8, WeaponType = WeaponType.Axe},
                new Item("Bow", StorageType.Weapon) {Price = 20, WeaponType = WeaponType.Bow},
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) {Price = 5, WeaponType = WeaponType.Dagger},
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) {Price = 10, WeaponType = WeaponType.Sword},
                new Item("Mace", StorageType.Weapon, ItemStatus.Equip) {Price = 10, WeaponType = WeaponType.Mace},
            }, new List<int> { 50, 1 })
            {
                Text = "BUY ITEMS",
                UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }
            };
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }

        /// <summary>
        /// Section 72 records Kenga's Ring as built by Item.CreateKengasRing, which holds its name
        /// and properties.
        /// </summary>
        public void ParseSection72(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            ItemButton recordKengasRingBtn = new ItemButton(Item.CreateKengasRing()) { Text = "RECORD THE KENGA'S RING" };
            recordKengasRingBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordKengasRingBtn);
        }

        /// <summary>
        /// Section 73 sells five backpack items for crowns or rens. It passes the same extra {50,
        /// 1} list as the weapon shops and has no sell button.
        /// </summary>
        public void ParseSection73(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                new Item {Name = "Small Blanket", StorageType = StorageType.Backpack, Price = 1},
                new Item {Name = "Lantern", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Rope (50 ft. length)", StorageType = StorageType.Backpack, Price = 3},
                Item.CreateHealingPotion(price: 4, name: "Potion of Laumspur"),
                new Item {Name = "Compass", StorageType = StorageType.Backpack, Price = 5},
            }, new List<int> { 50, 1 })
            { Text = "BUY ITEMS", UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens } };
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }

        public void ParseSection75(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection57(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 76 hands out a lantern and rope with no price and no UsableCurrencies, unlike
        /// the priced shops. The button keeps whatever default text MarketButton gives, since none
        /// is set here.
        /// </summary>
        public void ParseSection76(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var buyItemsBtn = new MarketButton(new List<Item>()
            {
                new Item() { Name = "Lantern (filled with oil)", StorageType = StorageType.Backpack },
                new Item() { Name = "Rope (50 ft)", StorageType = StorageType.Backpack },
            });
            buyItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsBtn);
        }
        /// <summary>
        /// Section 79 inserts three controls in order: a 1-point loss, removal of the third and
        /// fifth backpack items (indices 4 and 2), and a disabled button that erases the tracker
        /// gem from section 1.
        /// </summary>
        public void ParseSection79(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {

            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn = new LoseEnduranceButton(1);
            loseEnduranceBtn.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);

            SectionPage.IsDeleteBackpackItemSection = true;
            var deleteBackpackItemsBtn = new BackpackRemoveButton(new List<int> { 4, 2 })
            {
                Text = $"REMOVE THIRD AND FIFTH BACKPACK ITEM"
            };
            deleteBackpackItemsBtn.Clicked += SectionPage.DeleteBackpackItems_Clicked;
            sectionArea.Children.Insert(++heightElements, deleteBackpackItemsBtn);

            SectionPage.IsRemoveItemSection = true;
            // The erase button is created directly into SectionPage.RemoveItemButton. The instance
            // that is wired and inserted is therefore the one the page holds.
            SectionPage.RemoveItemButton = new RemoveItemButton("Tracker-Gem", StorageType.Special) { IsEnabled = false, Text = "ERASE THE TRACKER GEM" };
            SectionPage.RemoveItemButton.Clicked += SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++heightElements, SectionPage.RemoveItemButton);
        }

        public void ParseSection81(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection37(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 88 inserts a random loss with IsZeroTen and a fixed AdditionalPointsLoss of 2.
        /// It has no discipline modifier, unlike section 37.
        /// </summary>
        public void ParseSection88(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn = new RandomEnduranceLossButton { IsZeroTen = true,
                AdditionalPointsLoss = 2
            };
            loseEnduranceBtn.Clicked += SectionPage.RandomEnduranceLoss_Clicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);
        }

        /// <summary>
        /// Section 94 requires a payment of 1. With money, only the paying exit opens; without
        /// money, only the other exit opens.
        /// </summary>
        public void ParseSection94(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            CreateGoldPaymentChoiceSection(enumerable, sectionArea, 1, true);
        }

        /// <summary>
        /// Section 95 only sells, at 20 per backpack item in rens. With no market to wrap it, the
        /// sell button is inserted itself and wired to ItemRemovalButton_Clicked.
        /// </summary>
        public void ParseSection95(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { true });

            var sellItemsBtn = new ItemRemovalButton(_character.BackpackObs.Where(i => !i.IsConfiscated).ToList(), null,
                new Dictionary<StorageType, int> { { StorageType.Backpack, 20 } }, null)
            { PricesCurrency = CurrencyTypes.Rens, Text = "SELL ITEMS" };

            sellItemsBtn.Clicked += SectionPage.ItemRemovalButton_Clicked;
            sectionArea.Children.Insert(++heightElements, sellItemsBtn);
        }

        /// <summary>
        /// Section 100 starts a fight with Zashnor. It uses the FightButton overload that takes two
        /// extra booleans (true, false); section 101 passes (true, true) to the same overload.
        /// </summary>
        public void ParseSection100(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsFightSection = true;
            var zashnorBtn = new FightButton("Zashnor (in Ice Dragon form)", 54, 52, true, false, SectionPage.CurrentSection);
            zashnorBtn.Clicked += SectionPage.Fight_Clicked;
            SectionPage.FightButton = zashnorBtn;
            sectionArea.Children.Insert(++heightElements, zashnorBtn);
        }

        /// <summary>
        /// Section 101 first removes the first weapon, then sets up a rounds-based fight.
        /// RoundsForNextSection is 6 and RoundsFight_Clicked is the handler. The fight is created
        /// disabled.
        /// </summary>
        public void ParseSection101(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> {false, false });

            SectionPage.IsWeaponRemovalSection = true;
            var removeFirstWeaponBtn = new ButtonWithPadding { Text = "REMOVE FIRST WEAPON" };
            removeFirstWeaponBtn.Clicked += SectionPage.RemoveFirstWeapon_Clicked;
            sectionArea.Children.Insert(++heightElements, removeFirstWeaponBtn);

            SectionPage.IsFightSection = true;
            var fightBtn = new FightButton("Tkukoma Estuary", 34, 50, true, 
                true, SectionPage.CurrentSection) { RoundsForNextSection = 6, IsEnabled = false };
            fightBtn.Clicked += SectionPage.RoundsFight_Clicked;
            SectionPage.FightButton = fightBtn;
            sectionArea.Children.Insert(++heightElements, fightBtn);
        }

        /// <summary>
        /// Section 105 is a potion shop with a split sale. The general sell list keeps
        /// non-confiscated backpack items whose name contains "Potion" but not "Karmo", so "Potion
        /// of Laumspur" is offered at 20 while "Potion of Karmo" is left out. Both Contains checks
        /// are case-sensitive.
        /// </summary>
        public void ParseSection105(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, true, true, true });

            var buyItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreatePotionOfOxydine(price: 4),
                Item.CreateHealingPotion(price: 5, name: "Potion of Laumspur"),
                Item.CreateCombatSkillPotion(price: 6),
                Item.CreatePotionOfMalavan(price: 6)
            }) { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "BUY AND SELL ITEMS" };

            var sellItemsBtn = new ItemRemovalButton(_character.BackpackObs.Where(i => !i.IsConfiscated && i.Name.Contains("Potion") && !i.Name.Contains("Karmo")).ToList(), null,
                new Dictionary<StorageType, int> { { StorageType.Backpack, 20 } }, null)
            { PricesCurrency = CurrencyTypes.Rens, Text = "SELL ITEMS" };

            // Karmo gets its own button that sells it for 200 rens. The button is enabled only if
            // an item named exactly "Potion of Karmo" is in the backpack when the section is
            // built. It is inserted before the market button, so it appears above it.
            var sellKarmoPotionBtn = new RemoveItemButton("Potion of Karmo", StorageType.Backpack) { SellPrice = 200, IsEnabled = SectionPage.Character.BackpackObs.ToList().Exists(it => it.Name == "Potion of Karmo"), Text = "SELL THE POTION OF KARMO", SellPriceCurrency = CurrencyTypes.Rens };
            sellKarmoPotionBtn.Clicked += SectionPage.SellItem_Clicked;
            sectionArea.Children.Insert(++heightElements, sellKarmoPotionBtn);

            buyItemsBtn.SellButton = sellItemsBtn;
            buyItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsBtn);
        }

        /// <summary>
        /// Section 110 opens button 0 only when 10 can be paid in crowns or rens. Unlike
        /// CreateGoldPaymentChoiceSection, it stores no amount or currency list on the button.
        /// </summary>
        public void ParseSection110(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, true });

            if (CurrencyHelper.CanPayInCurrenciesString(_character, 10, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }).Count != 0)
            {
                SectionPage.NextSectionButtons[0].IsEnabled = true;
            }
        }
        /// <summary>
        /// Section 114 leaves all three exits as built when the character holds any crowns or rens,
        /// and shows a wager entry. With no coins at all, it enables all three exits directly and
        /// sets the stake to 3.
        /// </summary>
        public void ParseSection114(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            var heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });
            // Either currency alone is enough: 0 crowns and 5 rens still shows the wager entry.
            if (_character.GoldCrowns != 0 || _character.Rens != 0)
            {
                sectionArea.Children.Insert(++heightElements,
                    SectionPage.CreateEntryLayout(EntryLayoutType.Wager));
            }
            else
            {
                SectionPage.NextSectionButtons[0].IsEnabled = true;
                SectionPage.NextSectionButtons[1].IsEnabled = true;
                SectionPage.NextSectionButtons[2].IsEnabled = true;
                _character.GoldCrownsWagered = 3;
            }
        }

        public void ParseSection117(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection37(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 119 upgrades the kirusami only if it is among the special items, and does
        /// nothing otherwise. FirstOrDefault takes the first match, so if duplicates exist only one
        /// of them is upgraded and redescribed.
        /// </summary>
        public void ParseSection119(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool>() { true });

            var weapon = _character.SpecialItemsObs.FirstOrDefault(i => i.Name == "Anseng's Kirusami");
            if(weapon != null) { 
                weapon.IsUpgraded = true;
                weapon.Description = "In combat, the superior craftsmanship and balance of this Chai weapon will add 1 to your COMBAT SKILL. Moreover, the lingering power that remains in the blade of this weapon will triple all ENDURANCE point damage you inflict upon undead enemies in combat. However, this power comes at a price. In the first round of combat in which you use this weapon, you will suffer an automatic loss of 4 ENDURANCE points.";
            }
        }

        /// <summary>
        /// Section 120 ties the first flag to MagiMagic. With that discipline, the random number
        /// button is shown disabled.
        /// </summary>
        public void ParseSection120(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool isMagimagicBonus = _character.HasActiveDiscipline(Disciplines.MagiMagic);
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool>() { isMagimagicBonus, false, false });

            // Without MagiMagic, the button is enabled. DisciplineBonuses and Disciplines are set
            // side by side with one entry each: 3 and GrandHuntmastery.
            var randomNumberBtn = new RandomNumberButton { IsEnabled = !isMagimagicBonus };
            randomNumberBtn.Clicked += SectionPage.RandomClicked;
            randomNumberBtn.DisciplineBonuses = new List<int>() { 3 };
            randomNumberBtn.Disciplines = new List<Disciplines>() { Disciplines.GrandHuntmastery };
            sectionArea.Children.Insert(++heightElements, randomNumberBtn);
        }

        /// <summary>
        /// Section 123 follows the layout of section 79: a 3-point loss, removal of the first,
        /// third and fifth backpack items (indices 4, 2, 0), and a disabled button that erases the
        /// tracker gem.
        /// </summary>
        public void ParseSection123(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn = new LoseEnduranceButton(3);
            loseEnduranceBtn.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);

            SectionPage.IsDeleteBackpackItemSection = true;
            var deleteBackpackItemsBtn = new BackpackRemoveButton(new List<int> { 4, 2, 0 })
            {
                Text = $"REMOVE THE FIRST, THIRD, AND FIFTH BACKPACK ITEMS"
            };
            deleteBackpackItemsBtn.Clicked += SectionPage.DeleteBackpackItems_Clicked;
            sectionArea.Children.Insert(++heightElements, deleteBackpackItemsBtn);

            SectionPage.IsRemoveItemSection = true;
            SectionPage.RemoveItemButton = new RemoveItemButton("Tracker-Gem", StorageType.Special) { IsEnabled = false, Text = "ERASE THE TRACKER GEM" };
            SectionPage.RemoveItemButton.Clicked += SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++heightElements, SectionPage.RemoveItemButton);
        }

        /// <summary>
        /// Section 124 is the partner of section 45: it sets _xiongVisited and passes
        /// !_hopdaiVisited as the first flag. It sells the same weapon list as section 71.
        /// </summary>
        public void ParseSection124(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            _xiongVisited = true;
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { !_hopdaiVisited, true });

            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) {Price = 8, WeaponType = WeaponType.Axe},
                new Item("Bow", StorageType.Weapon) {Price = 20, WeaponType = WeaponType.Bow},
                new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) {Price = 5, WeaponType = WeaponType.Dagger},
                new Item("Sword", StorageType.Weapon, ItemStatus.Equip) {Price = 10, WeaponType = WeaponType.Sword},
                new Item("Mace", StorageType.Weapon, ItemStatus.Equip) {Price = 10, WeaponType = WeaponType.Mace},
            }, new List<int> { 50, 1})
            {
                Text = "BUY ITEMS", 
                UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens}};
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }

        /// <summary>
        /// Section 125 records the item built by Item.CreateAnsengsKirusami. Sections 119, 130 and
        /// 188 later look for it by the name "Anseng's Kirusami".
        /// </summary>
        public void ParseSection125(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool>() { false });

            ItemButton recordWeaponBtn = new ItemButton(Item.CreateAnsengsKirusami()) { Text = "RECORD THE ANSENG'S KIRUSAMI" };
            recordWeaponBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordWeaponBtn);
        }

        /// <summary>
        /// Section 128 removes the Samor Queen as soon as the section is built, not on a click. It
        /// then offers the Wardstone, which section 241 creates with the same factory.
        /// </summary>
        public void ParseSection128(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            _character.RemoveItem("Samor Queen");

            ItemButton recordWardstoneBtn = new ItemButton(Item.CreateWardstone()) { Text = "RECORD THE WARDSTONE" };
            recordWardstoneBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordWardstoneBtn);
        }

        /// <summary>
        /// Section 130 (and sections 140 and 160) chooses between two complementary flags by
        /// whether "Anseng's Kirusami" is held.
        /// </summary>
        public void ParseSection130(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool isCombatBonus = _character.HasItem("Anseng's Kirusami");
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { isCombatBonus, !isCombatBonus});
        }
        /// <summary>
        /// Section 132 (and section 147) zeroes the stake without any payout, unlike sections 12,
        /// 15 and 41, which pay before zeroing.
        /// </summary>
        public void ParseSection132(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });
            _character.GoldCrownsWagered = 0;
        }

        /// <summary>
        /// Section 135 (and section 297) restores the gap between base and current endurance, as
        /// section 61 does, but passes two true flags.
        /// </summary>
        public void ParseSection135(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true, true });

            var restoreEnduranceBtn = new RestoreEnduranceButton(SectionPage.Character.EnduranceBaseCurrent - SectionPage.Character.EnduranceCurrent) { Text = "RESTORE ANY ENDURANCE POINTS YOU MAY HAVE LOST SO FAR" };
            restoreEnduranceBtn.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, restoreEnduranceBtn);
        }

        public void ParseSection140(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection130(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 145 (and section 210) inserts a single button whose number picking is handled
        /// entirely by SectionPage.Book9Section145Random_Clicked.
        /// </summary>
        public void ParseSection145(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            var pickNumberBtn = new ButtonWithPadding { Text = "PICK A NUMBER" };
            pickNumberBtn.Clicked += SectionPage.Book9Section145Random_Clicked;

            sectionArea.Children.Insert(++heightElements, pickNumberBtn);
        }

        public void ParseSection147(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true});
            _character.GoldCrownsWagered = 0;
        }

        /// <summary>
        /// Section 150 first applies the Eye of Agarash drain, 1 or 4 as in section 42. It then
        /// inserts a disabled fight against the undead Anseng and stores it on
        /// SectionPage.FightButton.
        /// </summary>
        public void ParseSection150(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn = new LoseEnduranceButton(SectionPage.Character.HasActiveDiscipline(Disciplines.KaiScreen) ? 1 : 4) { Text = $"LOSE {(SectionPage.Character.HasActiveDiscipline(Disciplines.KaiScreen) ? 1 : 4)} ENDURANCE", IsEyeOfAgarashDrain = true};
            loseEnduranceBtn.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);

            SectionPage.IsFightSection = true;
            var fightBtn = new FightButton("Anseng (undead)", 48, 50, SectionPage.CurrentSection) { IsEnabled = false };
            fightBtn.Clicked += SectionPage.Fight_Clicked;
            SectionPage.FightButton = fightBtn;
            sectionArea.Children.Insert(++heightElements, fightBtn);
        }

        /// <summary>
        /// Section 155 (and sections 212 and 289) chooses between two complementary flags by
        /// whether the consulate pass from section 36 is held.
        /// </summary>
        public void ParseSection155(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool havePass = _character.HasItem("Durenese Consulate Pass");
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { havePass, !havePass });
        }

        /// <summary>
        /// Section 157 starts a single-round fight with a Chagarashi Scout after three false flags.
        /// Section 324 sets up a stunned version with the same handler.
        /// </summary>
        public void ParseSection157(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false});

            SectionPage.IsFightSection = true;
            var fightBtn = new FightButton("Chagarashi Scout", 38, 28, SectionPage.CurrentSection);
            fightBtn.Clicked += SectionPage.SingleRoundFight_Clicked;
            sectionArea.Children.Insert(++heightElements, fightBtn);

            SectionPage.FightButton = fightBtn;
        }

        public void ParseSection160(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection130(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 171 sells three items and attaches a sell button that pays 20 rens per
        /// non-confiscated backpack item.
        /// </summary>
        public void ParseSection171(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { true, true });

            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                new Item {Name = "Lantern", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Rope (50 ft. length)", StorageType = StorageType.Backpack, Price = 3},
                Item.CreateHealingPotion(price: 4, name: "Potion of Laumspur"),
            }, new List<int> { 50, 1 })
            {UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens } };

            var sellItemsBtn = new ItemRemovalButton(_character.BackpackObs.Where(i => !i.IsConfiscated).ToList(), null,
                new Dictionary<StorageType, int> { { StorageType.Backpack, 20 } }, null)
            { PricesCurrency = CurrencyTypes.Rens, Text = "SELL ITEMS" };

            buyItemsForBtn.SellButton = sellItemsBtn;
            buyItemsForBtn.Text = "BUY AND SELL ITEMS";
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }
        public void ParseSection172(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection33(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 176 offers three items built without price arguments, and still sets
        /// UsableCurrencies to crowns and rens.
        /// </summary>
        public void ParseSection176(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true });

            var takeItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreateHealingPotion(name:"Potion of Laumspur"),
                Item.CreatePotionTazheng(),
                Item.CreateSabitoRoot()
            }) { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "TAKE ITEMS" };
            takeItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, takeItemsBtn);
        }

        /// <summary>
        /// Section 179 uses the Samor Queen twice: as complementary flags for CreateSpecialSection
        /// and as complementary SecondEnabledState values on the two exits.
        /// </summary>
        public void ParseSection179(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool hasItem = _character.HasItem("Samor Queen");
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { hasItem, !hasItem });
            SectionPage.NextSectionButtons[0].SecondEnabledState = hasItem;
            SectionPage.NextSectionButtons[1].SecondEnabledState = !hasItem;

            // The amount is fixed when the section is built: 5 if the history holds the entry
            // "9-52", otherwise 3. SectionHistory is a collection of strings (its elements take
            // StartsWith in sections 300 and 318), so Contains matches whole entries; "9-520"
            // would not count as "9-52".
            var restoreEnduranceBtn = new RestoreEnduranceButton(_character.SectionHistory.Contains("9-52") ? 5 : 3);
            restoreEnduranceBtn.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, restoreEnduranceBtn);
        }

        /// <summary>
        /// Section 185 sells six potions priced from 2 to 10, in crowns or rens.
        /// </summary>
        public void ParseSection185(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { true, true});

            var buyItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreatePotionOfLaumwort(price: 2),
                Item.CreatePotionOfOxydine(price: 4),
                Item.CreateHealingPotion(price: 5, name: "Potion of Laumspur"),
                Item.CreateCombatSkillPotion(price: 6),
                Item.CreatePotionOfMalavan(price: 6),
                Item.CreatePotionOfKarmo(price: 10)
            }) { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "BUY ITEMS" };

            buyItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsBtn);
        }
        /// <summary>
        /// Section 186 restores 8 endurance and offers a Potion of Laumspur built by the
        /// healing-potion factory without a price.
        /// </summary>
        public void ParseSection186(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { true });


            var restoreEnduranceBtn = new RestoreEnduranceButton(8);
            restoreEnduranceBtn.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, restoreEnduranceBtn);

            ItemButton recordLaumBtn1 = new ItemButton(Item.CreateHealingPotion(name: "Potion of Laumspur")) { Text = "RECORD THE POTION OF LAUMSPUR" };
            recordLaumBtn1.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordLaumBtn1);
        }
        /// <summary>
        /// Section 188 sets IsItemRemovalSection, which sections 79 and 123 do not set; they set
        /// IsRemoveItemSection instead. Its erase button targets the kirusami in Weapon storage,
        /// and it starts enabled.
        /// </summary>
        public void ParseSection188(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false });

            SectionPage.IsItemRemovalSection = true;
            var removeKirusamiBtn = new RemoveItemButton("Anseng's Kirusami", StorageType.Weapon) { Text = "ERASE THE ANSENG'S KIRUSAMI" };
            removeKirusamiBtn.Clicked += SectionPage.RemoveItemClicked;
            sectionArea.Children.Insert(++heightElements, removeKirusamiBtn);
        }

        public void ParseSection191(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection39(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 192 records the Eye of Agarash with CanBeDropped false. Its description states
        /// the drain rule that sections 42 and 150 apply.
        /// </summary>
        public void ParseSection192(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            ItemButton recordEyeBtn = new ItemButton(new Item("Eye of Agarash", StorageType.Special) { Description = "The Eye radiates an evil energy that will periodically drain you of ENDURANCE points. You will be told whenever this energy drain occurs. If you possess the Grand Master Discipline of Kai-screen, the loss of ENDURANCE will be limited to only 1 point each time an energy drain occurs." , CanBeDropped = false }) { Text = "RECORD THE EYE OF AGARASH" };
            recordEyeBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordEyeBtn);
        }


        public void ParseSection194(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {

            ParseSection48(enumerable, sectionArea);
        }
        /// <summary>
        /// Section 199 offers eight free items. Repeated potions come from separate factory calls,
        /// so they are separate Item instances.
        /// </summary>
        public void ParseSection199(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { true });

            var takeItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreatePotionOfLaumwort(),
                Item.CreatePotionOfLaumwort(),
                Item.CreateHealingPotion(name: "Potion of Laumspur"),
                Item.CreateHealingPotion(name: "Potion of Laumspur"),
                Item.CreateHealingPotion(name: "Potion of Laumspur"),
                Item.CreatePotionOfOxydine(),
                Item.CreateCombatSkillPotion(),
                Item.CreatePotionOfMalavan()
            }) { Text = "TAKE ITEMS" };
            takeItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, takeItemsBtn);
        }

        /// <summary>
        /// Section 200 (and section 339) sells the same four potions at the same prices as section
        /// 38, without the meal button.
        /// </summary>
        public void ParseSection200(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { true });

            var buyItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreateHealingPotion(price: 5, name: "Potion of Laumspur"),
                Item.CreatePotionTazheng(price: 6),
                Item.CreateSabitoRoot(price: 8),
                Item.CreatePotionOfKarmo(price: 12)
            }) { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "BUY ITEMS" };
            buyItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsBtn);
        }

        /// <summary>
        /// Section 209 falls back in three steps. If 2 crowns or rens can be paid, it shows a
        /// deduct button. Otherwise, if the backpack holds anything, it shows a remove-item button.
        /// Otherwise it opens both exits directly.
        /// </summary>
        public void ParseSection209(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false});

            if (CurrencyHelper.CanPayInCurrenciesString(_character, 2, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }).Count != 0)
            {
                // The deduct button takes either currency. The amount is negative, which
                // ChangeGoldButton treats as a signed change.
                var deductGoldBtn = new ChangeGoldButton(-2, new List<CurrencyTypes>()
                {
                    CurrencyTypes.GoldCrowns, CurrencyTypes.Rens
                })
                { Text = "DEDUCT 2 GOLD CROWNS/RENS" };
                deductGoldBtn.Clicked += SectionPage.ChangeGold_Clicked;
                sectionArea.Children.Insert(++heightElements, deductGoldBtn);
            }
            else if (_character.BackpackObs.Count != 0)
            {
                var removeBackpackItemBtn = new ButtonWithPadding { Text = "REMOVE BACKPACK ITEM" };
                removeBackpackItemBtn.Clicked += SectionPage.RemoveBackpackItem_Clicked;
                sectionArea.Children.Insert(++heightElements, removeBackpackItemBtn);
            }
            else
            {
                SectionPage.NextSectionButtons[0].IsEnabled = true;
                SectionPage.NextSectionButtons[1].IsEnabled = true;
            }
        }

        public void ParseSection210(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection145(enumerable, sectionArea);
        }

        public void ParseSection212(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection155(enumerable, sectionArea);
        }

        public void ParseSection215(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection39(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 220 chooses between two complementary flags by whether the history contains the
        /// entry "9-137".
        /// </summary>
        public void ParseSection220(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool isTsuonDead = _character.SectionHistory.Contains("9-137");
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { isTsuonDead, !isTsuonDead });
        }
        /// <summary>
        /// Section 225 opens button 0 only when 20 can be paid, storing the amount and currencies
        /// as the shared helper does. Button 1 is not touched here, and the second flag is true.
        /// </summary>
        public void ParseSection225(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { false, true});

            List<string> currenciesCanPayIn = CurrencyHelper.CanPayInCurrenciesString(_character, 20, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens });

            if (currenciesCanPayIn.Count != 0)
            {
                SectionPage.NextSectionButtons[0].IsEnabled = true;
                SectionPage.NextSectionButtons[0].GoldToPay = 20;
                SectionPage.NextSectionButtons[0].CanPayInCurrencies = currenciesCanPayIn;
            }

        }

        /// <summary>
        /// Section 226 records Alether berries using the positional constructor (null, 2, 0) and
        /// sets Size to 0.
        /// </summary>
        public void ParseSection226(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { true});

            ItemButton recordBerryBtn = new ItemButton(new Item("Alether berries", StorageType.Backpack, null, 2, 0)
             { Description = "When swallowed before combat, Alether will increase your COMBAT SKILL by 2 for the duration of the combat.", Size = 0 }) { Text = "RECORD THE ALETHER BERRIES" };
            recordBerryBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordBerryBtn);
        }

        /// <summary>
        /// Section 232 removes the Tincture of Sabito root on load. Only afterwards does it check
        /// the backpack, so if the tincture was the only item, no button appears. The button still
        /// appears when just one item remains.
        /// </summary>
        public void ParseSection232(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { false});

            _character.RemoveItem("Tincture of Sabito root");
            if (_character.BackpackObs.Count != 0)
            {
                var removeBackpackItemBtn = new ButtonWithPadding { Text = "REMOVE TWO BACKPACK ITEMS" };
                removeBackpackItemBtn.Clicked += SectionPage.RemoveTwoBackpackItems_Clicked;
                sectionArea.Children.Insert(++heightElements, removeBackpackItemBtn);
            }
        }

        /// <summary>
        /// Section 241 offers the same Wardstone as section 128, without removing anything first.
        /// </summary>
        public void ParseSection241(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false});

            ItemButton recordWardstoneBtn = new ItemButton(Item.CreateWardstone()) { Text = "RECORD THE WARDSTONE" };
            recordWardstoneBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordWardstoneBtn);
        }
        /// <summary>
        /// Section 245 is the partner of section 71: it sets _shenVisited and passes
        /// !_quiLingVisited as the first flag. The sale list is priced at 10 rens, as in sections
        /// 13 and 45.
        /// </summary>
        public void ParseSection245(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            _shenVisited = true;
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { !_quiLingVisited, true });

            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                new Item {Name = "Crowbar", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Lantern", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Iron Pot", StorageType = StorageType.Backpack, Price = 2},
                new Item {Name = "Hammer", StorageType = StorageType.Backpack, Price = 3},
                new Item {Name = "Rope (50 ft. length)", StorageType = StorageType.Backpack, Price = 3},
                Item.CreateHealingPotion(price: 4, name: "Potion of Laumspur"),
                new Item {Name = "Spyglass", StorageType = StorageType.Backpack, Price = 5}
            })
            { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens } };

            var sellItemsBtn = new ItemRemovalButton(_character.BackpackObs.Where(i => !i.IsConfiscated).ToList(), null,
                new Dictionary<StorageType, int> { { StorageType.Backpack, 10 } }, null)
            { PricesCurrency = CurrencyTypes.Rens, Text = "SELL ITEMS" };

            buyItemsForBtn.SellButton = sellItemsBtn;
            buyItemsForBtn.Text = "BUY AND SELL ITEMS";
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }

        /// <summary>
        /// Section 253 passes an empty flag list. It then disables the action chart and backpack
        /// buttons and sets current endurance to 0 directly, without any button.
        /// </summary>
        public void ParseSection253(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> {  });

            SectionPage.ActionChartButton.IsEnabled = false;
            SectionPage.BackpackButton.IsEnabled = false;
            SectionPage.Character.EnduranceCurrent = 0;
        }

        /// <summary>
        /// Section 254 requires a payment of 3 in crowns or rens. With no money, only the second
        /// exit opens.
        /// </summary>
        public void ParseSection254(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            CreateGoldPaymentChoiceSection(enumerable, sectionArea, 3, true);
        }

        /// <summary>
        /// Section 258 sells two Laumspur potions at 4 each and one combat skill potion at 5.
        /// </summary>
        public void ParseSection258(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { true });

            var buyItemsForBtn = new MarketButton(new List<Item>()
            {
                Item.CreateHealingPotion(price:4, name:"Potion of Laumspur"),
                Item.CreateHealingPotion(price:4, name:"Potion of Laumspur"),
                Item.CreateCombatSkillPotion(price: 5)
            })
            { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "BUY ITEMS" };
            buyItemsForBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsForBtn);
        }
        /// <summary>
        /// Section 269 uses the same three-tier split as section 25 (Seventh, Eigth or above,
        /// lower) but leaves the exits and labels unchanged.
        /// </summary>
        public void ParseSection269(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool isTashaDisc = _character.KaiMasteryLevel >= KaiMasteryLevel.Seventh;
            bool isHuntmastery = _character.KaiMasteryLevel >= KaiMasteryLevel.Eigth;

            SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { isTashaDisc && !isHuntmastery, isHuntmastery, !isTashaDisc && !isHuntmastery});
        }

        /// <summary>
        /// Section 280 chooses between two complementary flags by whether the history contains the
        /// entry "9-114".
        /// </summary>
        public void ParseSection280(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool haveStonefistPower = _character.SectionHistory.Contains("9-114");
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { haveStonefistPower, !haveStonefistPower });
        }

        /// <summary>
        /// Section 288 restores 5 endurance and offers a Potion of Laumspur, following the same
        /// layout as section 186.
        /// </summary>
        public void ParseSection288(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { true });

            var restoreEnduranceBtn = new RestoreEnduranceButton(5);
            restoreEnduranceBtn.Clicked += SectionPage.RestoreEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, restoreEnduranceBtn);

            ItemButton recordLaumBtn1 = new ItemButton(Item.CreateHealingPotion(name: "Potion of Laumspur")) { Text = "RECORD THE POTION OF LAUMSPUR" };
            recordLaumBtn1.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, recordLaumBtn1);
        }

        public void ParseSection289(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection155(enumerable, sectionArea);

        }

        /// <summary>
        /// Section 291 hides its riddle the same way as section 62. Here the riddle is the two
        /// nodes at indexes 8 and 9, so the list must hold at least ten nodes for GetRange(8, 2).
        /// </summary>
        public void ParseSection291(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            List<HtmlNode> sectionNodes = enumerable.ToList();

            var riddleNodes = sectionNodes.GetRange(8, 2);
            foreach (var m in riddleNodes)
            {
                List<HtmlNode> supNodes = m.Descendants("sup").ToList();
                if (supNodes.Count != 0)
                {
                    supNodes.ElementAt(0).Remove();
                }
            }
            string riddleText = string.Join(Environment.NewLine + Environment.NewLine, riddleNodes.Select(m => WebUtility.HtmlDecode(m.InnerText)));
            sectionNodes.RemoveRange(8, 2);
            sectionNodes.Insert(8, HtmlNode.CreateNode("(THE TEXT OF THE RIDDLE WILL APPEAR AFTER STARTING THE TIMER)"));

            int heightElements = SectionParser.CreateSpecialSection(sectionNodes, sectionArea,
                new List<bool> { false });

            // The belt pouch test here is the opposite of section 62's. When space remaining
            // equals capacity within 0.09, one crown is added before the wager entry. For example,
            // a difference of 0 gives +1 crown.
            if (Math.Abs(_character.BeltPouchSpaceRemaining - Character.BeltPouchCapacity) <= .09)
            {
                _character.ChangeCoinsAmmount(1, CurrencyTypes.GoldCrowns);
            }
            // Unlike section 62, the wager entry and timer are always inserted here, whatever the
            // belt pouch holds.
            sectionArea.Children.Insert(++heightElements,
                SectionPage.CreateEntryLayout(EntryLayoutType.Wager));
            // The timer button passes 60 and 41, where section 62 passes 120 and 12. It is
            // likewise created disabled and stored on SectionPage.RiddleButton.
            var startTimerBtn = new RiddleButton(riddleText, true, 60, 41) { Text = "START THE TIMER", IsEnabled = false };
            startTimerBtn.Clicked += SectionPage.Riddle_Clicked;
            SectionPage.RiddleButton = startTimerBtn;
            sectionArea.Children.Insert(++heightElements, startTimerBtn);
        }

        public void ParseSection297(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection135(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 298 chooses between two complementary flags by whether Kai mastery is at least
        /// Sixth.
        /// </summary>
        public void ParseSection298(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool isHealingDisc = _character.KaiMasteryLevel >= KaiMasteryLevel.Sixth;
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { isHealingDisc, !isHealingDisc });
        }

        /// <summary>
        /// Section 299 inserts a 2-point loss and a button that records a plain Meal in the
        /// backpack.
        /// </summary>
        public void ParseSection299(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn = new LoseEnduranceButton(2);
            loseEnduranceBtn.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);

            var addMealBtn = new ItemButton(new Item("Meal", StorageType.Backpack));
            addMealBtn.Text = "RECORD THE MEAL";
            addMealBtn.Clicked += SectionPage.AddItem_Clicked;
            sectionArea.Children.Insert(++heightElements, addMealBtn);
        }

        /// <summary>
        /// Section 300 matches any history entry whose first character is '5'. For example, "5-10"
        /// counts and "9-5" does not.
        /// </summary>
        public void ParseSection300(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool was5SectionVisited = _character.SectionHistory.Any(h => h.StartsWith('5'));
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { was5SectionVisited, !was5SectionVisited });
        }

        /// <summary>
        /// Section 303 asks for 1 crown or ren. Payment is optional, so the second exit always
        /// opens.
        /// </summary>
        public void ParseSection303(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            CreateGoldPaymentChoiceSection(enumerable, sectionArea, 1);
        }

        public void ParseSection314(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection62(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 315 removes the first and last backpack items, with the count read when the
        /// section is built. Five items give {4, 0}, one item gives {0, 0}, and an empty backpack
        /// gives {-1, 0}.
        /// </summary>
        public void ParseSection315(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

            SectionPage.IsDeleteBackpackItemSection = true;
            var deleteBackpackItemsBtn = new BackpackRemoveButton(new List<int> { SectionPage.Character.BackpackObs.Count - 1, 0 })
            {
                Text = $"REMOVE FIRST AND LAST BACKPACK ITEM"
            };
            deleteBackpackItemsBtn.Clicked += SectionPage.DeleteBackpackItems_Clicked;
            sectionArea.Children.Insert(++heightElements, deleteBackpackItemsBtn);
        }
        /// <summary>
        /// Section 317 opens button 0 only when 4 can be paid in crowns or rens. It stores no
        /// amount on the button.
        /// </summary>
        public void ParseSection317(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, true });

            if (CurrencyHelper.CanPayInCurrenciesString(_character, 4, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }).Count != 0)
            {
                SectionPage.NextSectionButtons[0].IsEnabled = true;
            }
        }

        /// <summary>
        /// Section 318 matches any history entry whose first character is '8', for example "8-3"
        /// but not "9-8".
        /// </summary>
        public void ParseSection318(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            bool was8SectionVisited = _character.SectionHistory.Any(h => h.StartsWith('8'));
            SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { was8SectionVisited, !was8SectionVisited });
        }

        public void ParseSection320(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection12(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 323 adds 2 extra points to a random loss when the backpack holds six or more
        /// items when the section is built. Six items give 2, and five give 0.
        /// </summary>
        public void ParseSection323(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            {
                int heightElements =
                    SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false });

                SectionPage.IsLoseEnduranceSection = true;

                var loseEnduranceBtn = new RandomEnduranceLossButton
                {
                    IsZeroTen = true,
                    AdditionalPointsLoss = SectionPage.Character.BackpackObs.Count >= 6 ? 2: 0

                };
                loseEnduranceBtn.Clicked += SectionPage.RandomEnduranceLoss_Clicked;
                sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);
            }
        }

        /// <summary>
        /// Section 324 starts a single-round fight against the stunned scout and stores the button
        /// on SectionPage.FightButton.
        /// </summary>
        public void ParseSection324(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false});

            SectionPage.IsFightSection = true;
            var fightBtn = new FightButton("Chagarashi Scout (stunned)", 34, 36, SectionPage.CurrentSection);
            fightBtn.Clicked += SectionPage.SingleRoundFight_Clicked;
            sectionArea.Children.Insert(++heightElements, fightBtn);

            SectionPage.FightButton = fightBtn;
        }

        public void ParseSection325(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            // Builds the section as 71, then overrides the state that call set. This order is
            // required, because 71 sets the Qui-Ling flag, which is then set back to whether 71
            // itself is in the history.
            ParseSection71(enumerable, sectionArea);
            _zianZuVisited = true;
            _quiLingVisited = _character.SectionHistory.Contains("9-71");
            // Button 0's enabled state is then forced from _shauZauVisited, replacing whatever
            // section 71's setup left on it. The button is open only while section 13 has not been
            // visited.
            SectionPage.NextSectionButtons[0].IsEnabled = !_shauZauVisited;
        }

        /// <summary>
        /// Section 334 inserts a 1-point loss and then sets up three exits. Alchemy needs
        /// KaiAlchemy and at least Seventh mastery. The tincture exit needs a Tincture of Sabito
        /// root. The third exit is true only when both others are false. The first two can be true
        /// together.
        /// </summary>
        public void ParseSection334(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements =
                SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool> { false, false, false });

            SectionPage.IsLoseEnduranceSection = true;
            var loseEnduranceBtn = new LoseEnduranceButton(1) { Text = "LOSE 1 ENDURANCE" };
            loseEnduranceBtn.Clicked += SectionPage.LoseEnduranceClicked;
            sectionArea.Children.Insert(++heightElements, loseEnduranceBtn);

            bool isAlchemySuccessful = _character.HasActiveDiscipline(Disciplines.KaiAlchemy) &&
                                       _character.KaiMasteryLevel >= KaiMasteryLevel.Seventh;
            bool hasTincture = _character.HasItem("Tincture of Sabito root");
            SectionPage.NextSectionButtons[0].SecondEnabledState = isAlchemySuccessful;
            SectionPage.NextSectionButtons[1].SecondEnabledState = hasTincture;
            SectionPage.NextSectionButtons[2].SecondEnabledState = !isAlchemySuccessful && !hasTincture;
        }

        /// <summary>
        /// Section 336 sells three Laumspur potions at 6 each, each built by its own factory call.
        /// </summary>
        public void ParseSection336(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea, new List<bool>() { true });

            var buyItemsBtn = new MarketButton(new List<Item>()
            {
                Item.CreateHealingPotion(price: 6, name: "Potion of Laumspur"),
                Item.CreateHealingPotion(price: 6, name: "Potion of Laumspur"),
                Item.CreateHealingPotion(price: 6, name: "Potion of Laumspur"),
            })
            { UsableCurrencies = new List<CurrencyTypes>() { CurrencyTypes.GoldCrowns, CurrencyTypes.Rens }, Text = "BUY ITEMS" };
            buyItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, buyItemsBtn);
        }

        public void ParseSection339(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection200(enumerable, sectionArea);
        }

        /// <summary>
        /// Section 344 offers eight Imperial Guard items for free. It passes {50, 0}, where the
        /// shops pass {50, 1}, and uses the positional constructor with 1 or 2 followed by 0.
        /// </summary>
        public void ParseSection344(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            int heightElements = SectionParser.CreateSpecialSection(enumerable, sectionArea,
                new List<bool> { true });

            var takeItemsBtn = new MarketButton(new List<Item>()
            {
                new Item("Imperial Guard Bow", StorageType.Weapon, null, 1, 0)
                {
                    WeaponType = WeaponType.Bow},
                new Item("Imperial Guard Quiver", StorageType.Special),
                new Item("Imperial Guard Dagger", StorageType.Weapon, ItemStatus.Equip, 1, 0)
                {
                    WeaponType = WeaponType.Dagger},
                new Item("Imperial Guard Short Sword", StorageType.Weapon, null, 1, 0)
                {
                    WeaponType = WeaponType.ShortSword},
                new Item("Imperial Guard Broadsword ", StorageType.Weapon, null, 1, 0)
                {
                    WeaponType = WeaponType.Broadsword},
                new Item("Imperial Guard Mace", StorageType.Weapon, ItemStatus.Equip, 2, 0)
                {
                    WeaponType = WeaponType.Mace},
                new Item("Imperial Guard Axe", StorageType.Weapon, ItemStatus.Equip, 2, 0)
                {
                    WeaponType = WeaponType.Axe},
                new Item("Imperial Guard Warhammer", StorageType.Weapon, ItemStatus.Equip, 2, 0)
                {
                    WeaponType = WeaponType.Warhammer},
            }, new List<int>{ 50, 0})
            { Text = "TAKE ITEMS" };
            takeItemsBtn.Clicked += SectionPage.Market_Clicked;
            sectionArea.Children.Insert(++heightElements, takeItemsBtn);
        }

        public void ParseSection345(IEnumerable<HtmlNode> enumerable, StackLayout sectionArea)
        {
            ParseSection39(enumerable, sectionArea);
        }
    }
}
