/*
 * Shows one gamebook section at a time below a fixed toolbar, and holds the handlers that the
 * section's buttons and entries call. ReloadPage loads the section's HTML and records the section
 * number and history. It handles the end of a book, then passes the main text and a fresh layout
 * to a SectionParser built with this page, and afterwards applies curing and backpack
 * restrictions. The Is...Section flags and button references are cleared by ResetValues before
 * each parse and act as a gate. Each handler clears its own flag and returns early while another
 * pending task remains; otherwise it sets every NextSectionButton to its SecondEnabledState.
 * NextSectionClicked pays the button's costs and calls ReloadPage again, so the cycle repeats for
 * each section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Helpers;
using HtmlAgilityPack;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Helpers;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class SectionPage : ContentPage
    {
        /// <summary>
        /// Holds the toolbar grid at index 0 and, once a section has loaded, that section's scroll
        /// view as its last child. ReloadPage relies on this layout when it removes the last child
        /// before adding the next section.
        /// </summary>
        readonly StackLayout _baseLayout = new StackLayout();
        private readonly SectionParser _sectionParser;
        /// <summary>
        /// The stack of the most recently displayed section. It is assigned only at the end of a
        /// successful ReloadPage, so MenuButton_Clicked cannot find the section text before the
        /// first load completes.
        /// </summary>
        private StackLayout _sectionArea;

        /// <summary>
        /// CurrentSection is the number parsed from the loaded page's h3 heading. PreviousSection
        /// receives the old value only on reloads, not on the first load.
        /// </summary>
        public int CurrentSection { get; set; }
        public int PreviousSection { get; set; }

        public Character Character { get; set; }

        public bool CanClickNext { get; set; }
        public bool IsMealSection { get; set; }
        public bool IsGoldSection { get; set; }
        public bool IsRemoveItemSection { get; set; }
        public bool IsLoseEnduranceSection { get; set; }
        public bool IsItemRemovalSection { get; set; }
        public bool IsConfiscateItemsSection { get; set; }
        public bool IsWeaponRemovalSection { get; set; }
        public bool IsLoseDisciplineSection { get; set; }
        public bool IsDeleteBackpackItemSection { get; set; }
        public bool IsRandomSection { get; set; }
        public bool IsFightSection { get; set; }

        /// <summary>
        /// These button references are nulled in ResetValues for every section. Handlers
        /// dereference them when the matching flag is set (for example FightButton when
        /// IsFightSection is true), so a flag and its button are expected to be set together.
        /// </summary>
        public FightButton FightButton { get; set; }
        public RiddleButton RiddleButton { get; set; }

        public LoseEnduranceButton LoseEnduranceButton { get; set; }

        /// <summary>
        /// Handlers address these buttons by position ([0], [1], [2]), so their order decides which
        /// branch each index stands for. RandomClicked also relies on this order to decide which
        /// single-number button covers the low range.
        /// </summary>
        public List<NextSectionButton> NextSectionButtons { get; set; } = new List<NextSectionButton>();
        public RemoveItemButton RemoveItemButton { get; set; }
        /// <summary>
        /// This list is disabled as a whole after any one of the bulk purchase or market handlers
        /// runs, so only one of the offers can be taken.
        /// </summary>
        public List<ButtonWithPadding> Book8Section192Buttons { get; set; } = new List<ButtonWithPadding>();
        public RandomNumberButton RandomNumberButton { get; set; }

        public Button ActionChartButton { get; set; }
        public Button BackpackButton { get; set; }
        public Button MapButton { get; set; }

        public bool MustChooseDiscipline { get; set; }

        /// <summary>
        /// The character must already be set on App before construction, because ResetPageTitle
        /// reads its stats straight away. The toolbar and SectionParser are created before the
        /// first ReloadPage call so the reload can reset button states and parse.
        /// </summary>
        public SectionPage(int section)
        {
            Character = App.CurrentCharacter;
            ResetPageTitle();
            Padding = new Thickness(20, 20, 20, 20);
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                }
            };

            // Grid.Children.Add(view, column, row) places the four toolbar buttons in columns 0 to
            // 3 of the single auto-height row, each taking a quarter of the width.
            grid.Children.Add(ActionChartButton = new ButtonWithPadding
            {
                Text = "Stats",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            }, 0, 0);
            grid.Children.Add(BackpackButton = new ButtonWithPadding
            {
                Text = "Items",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            }, 1, 0);
            grid.Children.Add(MapButton = new ButtonWithPadding
            {
                Text = "Map",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            }, 2, 0);
            var menuButton = new ButtonWithPadding
            {
                Text = "Menu",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            grid.Children.Add(menuButton, 3, 0);

            BackpackButton.Clicked += BackpackButton_Clicked;
            MapButton.Clicked += MapButton_Clicked;
            ActionChartButton.Clicked += ActionChartButton_Clicked;
            menuButton.Clicked += MenuButton_Clicked;

            _baseLayout.Children.Add(grid);

            // The parser receives this page, so it is created after the toolbar buttons exist and
            // before ReloadPage calls ResetValues, which touches BackpackButton.
            _sectionParser = new SectionParser(this);

            // firstTime is true, so ReloadPage removes nothing from _baseLayout and does not push
            // a history entry. ReloadPage is async void and returns at its first await, so the
            // section view is appended to _baseLayout after Content has already been assigned.
            ReloadPage($"sect{section}.htm", true);

            Content = _baseLayout;
        }

        public void ResetPageTitle()
        {
            // Coins are derived from pouch usage: with BeltPouchCapacity 50 and
            // BeltPouchSpaceRemaining 38 the title shows COINS:12. It is called after every
            // handler that changes stats, so the header stays current.
            Title = $" CS:{Character.CombatSkillCurrent}     EP:{Character.EnduranceCurrent}/{Character.EnduranceBaseCurrent}" +
                    $"     COINS:{Character.BeltPouchCapacity - Character.BeltPouchSpaceRemaining}";
        }

        /// <summary>
        /// Runs at the start of every ReloadPage so no flag, button reference or next-section entry
        /// from the previous section leaks into the new one. CanClickNext starts true and all task
        /// flags start false.
        /// </summary>
        public void ResetValues()
        {
            NextSectionButtons.Clear();
            MustChooseDiscipline = false;

            CanClickNext = true;
            IsFightSection = false;
            IsMealSection = false;
            IsGoldSection = false;
            IsRemoveItemSection = false;
            IsRandomSection = false;
            IsLoseEnduranceSection = false;
            IsItemRemovalSection = false;
            IsWeaponRemovalSection = false;
            IsLoseDisciplineSection = false;
            IsConfiscateItemsSection = false;
            IsDeleteBackpackItemSection = false;
            // Re-enabled here for every section; ReloadPage turns it off again after parsing when
            // a backpack-deletion, weapon-removal or fight task is pending.
            BackpackButton.IsEnabled = true;

            RiddleButton = null;
            FightButton = null;
            LoseEnduranceButton = null;
            RandomNumberButton = null;
            RemoveItemButton = null;
        }

        /// <summary>
        /// Loads the section's HTML for the current book, updates the character's position and
        /// history, and builds a new scroll view. The order is reset, parse the number, persist,
        /// show victory content, let the parser add the section content, apply curing, then attach.
        /// firstTime distinguishes the constructor call (nothing to remove, no history) from
        /// navigation.
        /// </summary>
        public async void ReloadPage(string section, bool firstTime)
        {
            ResetValues();

            var sectionArea = new StackLayout();
            var scrollView = new ScrollView
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };

            // The previous section's scroll view is removed before the await, so the old text
            // disappears immediately. If the document then fails to load, the page is left with
            // only the toolbar.
            if (!firstTime)
            {
                _baseLayout.Children.RemoveAt(_baseLayout.Children.Count - 1);
            }

            var doc = await ProfileManager.GetHtmlDocument(Character.CurrentBook, section);

            // A missing document ends the reload here, before CurrentSection and the character are
            // updated, so the saved position stays at the old section.
            if (doc == null)
            {
                return;
            }

            // Content is taken from the first div whose class contains "maintext"; First throws if
            // the page has no such div.
            var mainText = doc.DocumentNode.DescendantsAndSelf().First((x) =>
                x.Name == "div" &&
                x.Attributes["class"] != null &&
                x.Attributes["class"].Value.Contains("maintext"));

            // The section number comes from the first h3, HTML-decoded and trimmed, so a heading
            // such as "&nbsp;123 " parses to 123. The parsed number, not the file name, becomes
            // CurrentSection.
            var num = int.Parse(System.Web.HttpUtility
                .HtmlDecode(mainText.Descendants("h3").ElementAt(0).InnerText).Trim());

            // History entries have the form "book-section", for example "3-120". They are added
            // only when navigating, so reopening a saved section does not duplicate its entry.
            if (!firstTime)
            {
                PreviousSection = CurrentSection;
                Character.SectionHistory.Add($"{Character.CurrentBook}-{PreviousSection}");
            }

            CurrentSection = num;

            Character.CurrentSection = CurrentSection;
            // The new position is saved before any UI is built, so a reload after the app is
            // closed resumes at this section.
            DataManager.UpdateCharacterWithChildren(Character);

            sectionArea.Children.Add(new Label
            {
                Text = num.ToString(),
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            });

            //Illustrations
            foreach (var img in mainText
                .Descendants().Where(el => el.Name == "img" && 
                                           el.Attributes["alt"] != null && 
                                           (el.Attributes["alt"].Value == "[illustration]" || 
                                            el.Attributes["alt"].Value ==  "illustration")).ToList())
            {
                // Only img elements whose alt is exactly "[illustration]" or "illustration" are
                // shown. They are added in document order right after the section number label.
                var image = IllustrationsHelper.GetIllustrationImage(img, Character);
                sectionArea.Children.Add(image);
            }

            //VICTORY
            if (num == 350 || (Character.CurrentBook == 8 && num == 300))
            {
                // This branch runs on section 350, or section 300 in book 8, which this code
                // treats as a book's last section. Book 9 gets the final-game message and a shop
                // link button; every other book gets the per-book completion message.
                if (Character.CurrentBook == 9)
                {
                    DisplayAlert("Victory",
                        "You have successfully finished the game. This is currently the last book available for free under the Project Aon license. You can continue your journey\u00A0in the next exciting New Order adventure entitled Dead in the Deep, which is available on www.magnamund.com. You can view all your stats from the book selection page so that you can transfer them to your action sheet. Thank you for playing and please continue to support the world of Lone Wolf!",
                        "OK");

                    var btn = new ButtonWithPadding
                    {
                        Text = "VISIT MAGNAMUND E-SHOP",
                        IsEnabled = true
                    };

                    btn.Clicked += (sender, e) =>
                    {
                        WebSiteHelper.OpenWebSite("https://magnamund.com");
                    };

                    sectionArea.Children.Add(btn);
                }
                else
                {
                    DisplayAlert("Victory",
                        "You have successfully finished this book. Your character will be stored for future adventures. Please use the menu to return back to book selection after reading this section or press the button at the top to continue immediately. If you have enjoyed the app so far you can support it by giving it a review, donating, or support the world of Lone Wolf on www.magnamund.com. Thank you for playing!",
                        "OK");
                }

                Analytics.TrackEvent($"Book {Character.CurrentBook} finished");

                // The final section is recorded in history before ResetCharacter runs. The book
                // number is then advanced and section set to 0, and the result is saved and
                // checkpointed at section 0 so the next book starts from its beginning.
                Character.SectionHistory.Add($"{Character.CurrentBook}-{num}");
                Character.ResetCharacter();
                Character.CurrentSection = 0;
                Character.CurrentBook += 1;
                DataManager.UpdateCharacterWithChildren(Character);

                ProfileManager.CreateCheckpoint(Character, 0);

                // The next-book button is offered only when BookInfos has an entry for the new
                // book number. For example, after finishing book 9 with nine BookInfos,
                // CurrentBook becomes 10 and no button is added.
                if (Character.CurrentBook <= App.BookInfos.Count)
                {
                    var nextBookBtn = new ButtonWithPadding
                    {
                        Text = $"GO TO BOOK {Character.CurrentBook}"
                    };
                    nextBookBtn.Clicked += (sender, o) =>
                    {

                        ((Button)sender).IsEnabled = false;

                        // An undownloaded book sends the player to book selection; otherwise the
                        // section-0 checkpoint created above is loaded for the new book.
                        if (!BooksHelper.IsBookDownloaded(Character.CurrentBook))
                        {
                            Navigation.PushAsync(new BookSelectionPage(false));
                        }
                        else
                        {
                            ProfileManager.LoadCheckpoint(Character, Character.CurrentBook, 0, 0);
                        }

                        ((Button)sender).IsEnabled = true;

                    };

                    sectionArea.Children.Add(nextBookBtn);

                }
            }
            
            // Victory content was added first, so it appears above the section text and controls
            // that the parser adds to the same layout.
            _sectionParser.ParseSection(num, mainText, sectionArea);

            // Curing applies only to a living character outside a fight, with curing points still
            // available and endurance below its base value. With manual curing the player triggers
            // it; otherwise TryCuring runs immediately on entering the section.
            if (Character.EnduranceCurrent > 0 && !IsFightSection && 
                Character.CuredPoints < Character.MaxCuredPoints && Character.EnduranceBaseCurrent != Character.EnduranceCurrent)
            {
                if (App.UseManualCuring)
                {
                    var button = new ButtonWithPadding
                    {
                        Text = "USE CURING"
                    };
                    button.Clicked += (sender, o) =>
                    {
                        ((Button)sender).IsEnabled = false;
                        Character.TryCuring();
                        ResetPageTitle();
                    };

                    // Inserted at index 1 so the curing button sits directly under the section
                    // number label and above illustrations and section text.
                    sectionArea.Children.Insert(1, button);
                } else {
                    Character.TryCuring();
                }

            }

            // The Items button stays disabled while a backpack-deletion, weapon-removal or fight
            // task is pending. The handlers for those tasks re-enable it once the task is done.
            if (IsDeleteBackpackItemSection || IsWeaponRemovalSection || IsFightSection)
            {
                BackpackButton.IsEnabled = false;
            }

            scrollView.Content = sectionArea;
            _sectionArea = sectionArea;
            _baseLayout.Children.Add(scrollView);
            ResetPageTitle();
        }

        /// <summary>
        /// Searches the current section's layout for the child whose ClassId is "SectionText" and
        /// passes it, cast to Label, to the menu. First throws if no such child exists.
        /// </summary>
        public void MenuButton_Clicked(object sender, EventArgs e)
        {
            var sectionText = _sectionArea.Children.First(l => l.ClassId == "SectionText");

            ActionSheetHelper.ShowMenu(Character, sender as Button, (Label)sectionText);
        }

        /// <summary>
        /// Awaits the modal item-removal page, clears the item-removal flag, then decides what to
        /// unlock. A fixed case in book 1 comes first, then other pending tasks, then a pending
        /// random roll, and finally the next-section buttons.
        /// </summary>
        public async void ItemRemovalButton_Clicked(object sender, EventArgs e)
        {
            var btn = sender as ItemRemovalButton;
            btn.IsEnabled = false;

            await ItemRemovalAsync(btn);
            IsItemRemovalSection = false;
            ResetPageTitle();

            //current book and section
            if (Character.CurrentBook == 1 && CurrentSection == 155)
            {
                // In book 1 section 155 the outcome depends on gold left after removal: with 3 or
                // more Gold Crowns only the first next-section button is enabled, with fewer only
                // the second.
                NextSectionButtons.ElementAt(0).IsEnabled = Character.GoldCrowns >= 3;
                NextSectionButtons.ElementAt(1).IsEnabled = Character.GoldCrowns < 3;
                return;
            }

            //check if other section requirements are fufilled first
            if (IsLoseEnduranceSection || IsGoldSection || IsWeaponRemovalSection || IsMealSection)
            {
                // These tasks are still unfinished, so their own handlers are left to unlock
                // navigation once they complete.
                return;
            }

            // whether only random number is needed
            if (IsRandomSection)
            {
                // The random roll must happen before any next-section button is chosen, so only
                // the roll button is unlocked here.
                RandomNumberButton.IsEnabled = true;
                return;
            }

            // if nothing concerning this logic is left to do enable the next options
            foreach (var next in NextSectionButtons)
            {
                // SecondEnabledState is the state each next-section button takes once all gating
                // tasks are done. Using it rather than true lets some buttons stay disabled by
                // their own conditions.
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// The returned task finishes only when the item-removal page completes the
        /// TaskCompletionSource it was given. The push itself is not awaited, so the caller waits
        /// on the player's choice rather than on navigation.
        /// </summary>
        public Task<bool> ItemRemovalAsync(ItemRemovalButton button)
        {
            var tcs = new TaskCompletionSource<bool>();
            var page = new ItemRemovalPage(button.Items, button.MinimalAmount, button.Prices, button.EnduranceRestoration, tcs, button.PricesCurrency, button.RemoveAllAmounts);

            Navigation.PushModalAsync(page);
            return tcs.Task;
        }

        /// <summary>
        /// Opens the riddle page and passes this page to it. The last next-section button is
        /// enabled before the riddle is shown, so that exit is available whatever the answer.
        /// </summary>
        public async void Riddle_Clicked(object sender, EventArgs e)
        {
            var btn = sender as RiddleButton;
            btn.IsEnabled = false;

            var nextSection = NextSectionButtons[NextSectionButtons.Count - 1];
            nextSection.IsEnabled = true;

            await Navigation.PushModalAsync(new RiddlePage(btn.RiddleText, btn.IsTimed,
                btn.TimeLimit, this, btn.CorrectAnswer, btn.Hint));

        }

        /// <summary>
        /// Sells one fixed item: the price is credited in its currency, the item is removed, and
        /// the button reports the sale. The button stays disabled, so each sell button works once.
        /// </summary>
        public void SellItem_Clicked(object sender, EventArgs e)
        {
            var btn = sender as RemoveItemButton;
            btn.IsEnabled = false;

            Character.ChangeCoinsAmmount(btn.SellPrice, btn.SellPriceCurrency);
            Character.RemoveItem(btn.ItemName);
            btn.Text = btn.ItemName + " SOLD";

            if(Character.CurrentBook == 9 && CurrentSection == 105)
            {
                // In book 9 section 105 selling unlocks only the first next-section button instead
                // of all of them.
                NextSectionButtons[0].IsEnabled = true;
                ResetPageTitle();
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }

            ResetPageTitle();
        }

        /// <summary>
        /// Waits for the market page to close, then refreshes the title and unlocks what follows.
        /// Book 1 section 7 allows only the first exit, book 4 section 343 needs a random roll, and
        /// book 9 section 105 unlocks the first exit. Elsewhere the exits are unlocked only when
        /// the market cannot be returned to.
        /// </summary>
        public async void Market_Clicked(object sender, EventArgs e)
        {
            var button = (MarketButton)sender;
            button.IsEnabled = false;

            await PushMarketPage(button);
            ResetPageTitle();


            if (Character.CurrentBook == 1 && CurrentSection == 7)
            {
                // Only the first exit is allowed in this section after visiting the market; the
                // second is explicitly disabled.
                NextSectionButtons.ElementAt(0).IsEnabled = true;
                NextSectionButtons.ElementAt(1).IsEnabled = false;
            }
            else if (Character.CurrentBook == 4 && CurrentSection == 343)
            {
                RandomNumberButton.IsEnabled = true;
            }
            else if (Character.CurrentBook == 9 && CurrentSection == 105)
            {
                NextSectionButtons[0].IsEnabled = true;
            }
            else
            {
                if (!button.CanReturn)
                {
                    foreach (var next in NextSectionButtons)
                    {
                        next.IsEnabled = next.SecondEnabledState;
                    }
                }
            }

            foreach (var butt in Book8Section192Buttons)
            {
                // Visiting any market also closes the alternative bulk-purchase offers, so only
                // one of them can be used.
                butt.IsEnabled = false;
            }
        }

        /// <summary>
        /// The market page gets the item list, arrow pricing, return and sell options and usable
        /// currencies, plus a fixed 0 and null for its remaining parameters. The task completes
        /// when the page completes the source.
        /// </summary>
        public Task<bool> PushMarketPage(MarketButton button)
        {
            var tcs = new TaskCompletionSource<bool>();
            Navigation.PushModalAsync(new MarketPage(tcs, button.Items, button.ArrowsCountPrice, button.CanReturn, button.SellButton,0, null, button.UsableCurrencies));
            return tcs.Task;
        }

        /// <summary>
        /// Buys a whole set of items for a single Gold Crown price. The items are added, BulkPrice
        /// is subtracted, and every alternative bulk offer is disabled so only one is taken.
        /// </summary>
        public void BuyItemsBulkWithGold(object sender, EventArgs e)
        {
            var btn = sender as MarketButton;
            btn.IsEnabled = false;

            Character.AddItemRange(btn.Items);
            Character.ChangeCoinsAmmount(-1 * btn.BulkPrice, CurrencyTypes.GoldCrowns);

            foreach (var buyButton in Book8Section192Buttons)
            {
                buyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Awards Rens equal to ten times the random number, with 0 counted as 10: a roll of 7
        /// gives 70 Rens and a roll of 0 gives 100.
        /// </summary>
        public async void RandomRenWin_Clicked(object sender, EventArgs e)
        {
            var button = sender as ButtonWithPadding;
            button.IsEnabled = false;

            var random = await RandomNumberHelper.GetRandomNumber();
            if (random == 0)
            {
                random = 10;
            }

            var win = random * 10;
            Character.ChangeCoinsAmmount(win, CurrencyTypes.Rens);

            button.Text = $"YOU HAVE WON {win} RENS";

            ResetPageTitle();
        }

        /// <summary>
        /// Trades one chosen special item for the button's item set. Choosing "Return" or
        /// dismissing the sheet re-enables the button and changes nothing.
        /// </summary>
        public async void BuyItemsBulkWithSpecialItem(object sender, EventArgs e)
        {
            var button = sender as MarketButton;
            button.IsEnabled = false;

            var specialItem = await DisplayActionSheet("Select special item", "Return", null,
                Character.SpecialItemsObs.Select(it => it.Name).ToArray());

            if (specialItem != null && specialItem != "Return")
            {
                // The chosen special item is removed by name before the new items are added, then
                // all alternative offers are closed.
                Character.RemoveItem(specialItem);
                button.Text = specialItem + " SOLD";

                Character.AddItemRange(button.Items);

                foreach (var butt in Book8Section192Buttons)
                {
                    butt.IsEnabled = false;
                }
            }
            else
            {
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Removes the button's named item and clears the remove-item flag. Pending endurance or
        /// backpack-deletion tasks keep navigation locked, and a pending fight is unlocked next
        /// instead of the exits.
        /// </summary>
        public void RemoveItemClicked(object sender, EventArgs e)
        {
            RemoveItemButton button = sender as RemoveItemButton;
            button.IsEnabled = false;

            button.Text = button.ItemName + " was removed";

            Character.RemoveItem(button.ItemName);

            IsRemoveItemSection = false;

            if (IsLoseEnduranceSection || IsDeleteBackpackItemSection)
            {
                return;
            }

            if (IsFightSection)
            {
                FightButton.IsEnabled = true;
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Removes every item in the weapons collection in one step and then unlocks the exits,
        /// without checking other pending flags.
        /// </summary>
        public void DeleteWeapons_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "All normal weapons were removed";

            // ToList takes a copy of the weapons before RemoveItemRange changes the character's
            // collections.
            Character.RemoveItemRange(Character.WeaponsObs.ToList());

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Shows the current book's map image in a pinch-to-zoom page. The Map button stays
        /// disabled until PushAsync completes.
        /// </summary>
        private async void MapButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var menuMap = new Image();
            //fallback if book not implemented
            var bookNumber = Character.CurrentBook <= App.BookInfos.Count ? Character.CurrentBook : App.BookInfos[App.BookInfos.Count-1].Number;
            var filePath = ProfileManager.GetFilePath(bookNumber, "map.png");
            menuMap.Source = filePath;

            var pinchToZoomContainer = new PinchToZoomContainer
            {
                Content = menuMap
            };

            await Navigation.PushAsync(new ContentPage
            {
                Content = pinchToZoomContainer,
                Title = "Map"
            });

            button.IsEnabled = true;
        }

        /// <summary>
        /// Waits until the items page completes its TaskCompletionSource, then re-enables the
        /// button and refreshes the title, since using items can change the displayed stats.
        /// </summary>
        public async void BackpackButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            await ItemsPageAsync();
            button.IsEnabled = true;
            ResetPageTitle();
        }

        /// <summary>
        /// The items page is given the completion source through its Tcs property before it is
        /// pushed; without it the awaiting caller would never resume.
        /// </summary>
        public Task<bool> ItemsPageAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            var itemsPage = new ItemsPage(true);
            itemsPage.Tcs = tcs;
            Navigation.PushAsync(itemsPage);
            return tcs.Task;
        }

        /// <summary>
        /// The Stats button is re-enabled once the push has completed, not when the stats page
        /// closes.
        /// </summary>
        public async void ActionChartButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            await Navigation.PushAsync(new StatsPage());
            button.IsEnabled = true;
        }

        /// <summary>
        /// Opens a modal exchange page for the button's currency pair and rate. The title is
        /// refreshed after the push completes so changed coin totals show.
        /// </summary>
        public async void CurrencyExchangeButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as CurrencyExchangeButton;
            button.IsEnabled = false;

            await Navigation.PushModalAsync(new CurrencyExchangePage(button.Currency, button.ExchangeCurrency, button.ExchangeRate, true));

            button.IsEnabled = true;
            ResetPageTitle();
        }

        /// <summary>
        /// Pays the button's cost, spends an arrow and a required item, then loads the target
        /// section. Cancelling the currency choice aborts before anything is charged.
        /// </summary>
        public async void NextSectionClicked(object sender, EventArgs e)
        {
            var btn = sender as NextSectionButton;

            btn.IsEnabled = false;

            // GoldToPay is a cost in Gold Crowns. When alternative currencies are allowed, the
            // player picks one and the amount is converted and deducted through
            // ChangeCoinsAmmountConvert.
            if (btn.GoldToPay != 0)
            {
                var chosenCurrency = CurrencyTypes.GoldCrowns;
                if (btn.CanPayInCurrencies.Count != 0)
                {
                    var currency = await CurrencyHelper.ChooseCurrencyAlert(btn.CanPayInCurrencies); 
                    if (string.IsNullOrEmpty(currency))
                    {
                        btn.IsEnabled = true;
                        return;
                    }

                    // The chosen string is mapped back to a CurrencyTypes value through EnumUtils,
                    // so it must match one of the enum's string values.
                    chosenCurrency = (CurrencyTypes)EnumUtils.EnumValueOf(currency, typeof(CurrencyTypes));
                }

                Character.ChangeCoinsAmmountConvert(-1 * btn.GoldToPay, chosenCurrency);
            }

            // One arrow is spent per shot; book 9 sections 83 and 328 consume two.
            if (btn.UseArrow)
            {
                Character.Arrows--;
                if (Character.CurrentBook == 9 && (CurrentSection == 83 || CurrentSection == 328))
                {
                    Character.Arrows--;
                }
            }

            if (btn.ItemToUse != null)
            {
                Character.RemoveItem(btn.ItemToUse);
            }

            // ReloadPage is async void and not awaited, so this handler ends while the new section
            // is still loading.
            ReloadPage(btn.NextSection, false);
        }

        /// <summary>
        /// Applies the button's endurance loss and clears the endurance flag; LoseEndurance then
        /// decides what to unlock next.
        /// </summary>
        public async void LoseEnduranceClicked(object sender, EventArgs e)
        {
            var btn = (LoseEnduranceButton)sender;
            btn.IsEnabled = false;

            // For an Eye of Agarash drain while carrying Kenga's Ring, a random number above 5
            // reduces the loss by one. For example, a loss of 4 with a roll of 7 becomes 3. The
            // reduction is stored on the button itself.
            if (btn.IsEyeOfAgarashDrain && Character.HasItem("Kenga's Ring"))
            {
                var rand = await RandomNumberHelper.GetRandomNumber();

                if (rand > 5)
                {
                    btn.EnduranceLoss--;
                    btn.Text = "YOU LOST ONE LESS ENDURANCE BECAUSE OF KENGA'S RING";
                }
                else
                {
                    btn.Text = $"THE RANDOM NUMBER FOR KENGA'S RING WAS {rand} SO YOU LOSE THE FULL ENDURANCE AMOUNT";
                }
            }

            LoseEndurance(btn.EnduranceLoss);
            IsLoseEnduranceSection = false;
            ResetPageTitle();
        }

        /// <summary>
        /// Adds the button's item. When the character has no room, AddItem returns false and the
        /// alert names the limit for the item's storage type; the button is re-enabled so the
        /// player can free space and retry.
        /// </summary>
        public async void AddItem_Clicked(object sender, EventArgs e)
        {
            var btn = (ItemButton)sender;
            btn.IsEnabled = false;
            var item = btn.Item;

            var result = Character.AddItem(item);
            if (!result && item.StorageType == StorageType.Backpack)
            {
                await DisplayAlert("Not enough space", $"You are carrying the maximum number of backpack items ({Character.BackpackCapacity})", "OK");
                btn.IsEnabled = true;
                return;
            }

            if (!result && item.StorageType == StorageType.Special)
            {
                await DisplayAlert("Not enough space", $"You are carrying the maximum number of special items (12)", "OK");
                btn.IsEnabled = true;
                return;
            }

            // Any failure that is neither Backpack nor Special storage is reported as the
            // two-weapon limit.
            if (!result)
            {
                await DisplayAlert("Not enough space", "You are carrying the maximum number of weapons (2)", "OK");
                btn.IsEnabled = true;
                return;
            }

            // A pending gold task keeps navigation locked after an item is picked up.
            if (IsGoldSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Adds or removes coins. With several allowed currencies the player picks one and the
        /// amount is converted; with one currency the amount is applied directly after a warning
        /// when it will not fit in the belt pouch.
        /// </summary>
        public async void ChangeGold_Clicked(object sender, EventArgs e)
        {
            var button = (ChangeGoldButton)sender;
            button.IsEnabled = false;

            CurrencyTypes chosenCurrency;
            // CanPayInCurrenciesString narrows the offered currencies for this amount. An empty
            // choice re-enables the button and leaves the coins unchanged.
            if (button.Currencies.Count > 1)
            {
                var currency = await CurrencyHelper.ChooseCurrencyAlert(CurrencyHelper.CanPayInCurrenciesString(Character, button.ValueChange, button.Currencies));
                if (string.IsNullOrEmpty(currency))
                {
                    button.IsEnabled = true;
                    return;
                }

                chosenCurrency = (CurrencyTypes)EnumUtils.EnumValueOf(currency, typeof(CurrencyTypes));

                Character.ChangeCoinsAmmountConvert(button.ValueChange, chosenCurrency);
            } else
            {
                chosenCurrency = button.Currencies[0];
                
                // Fit is measured in pouch space: coinsThatFit is the remaining space divided by
                // the currency's exchange rate. With 5 spaces left and a rate of 1, 5 coins fit,
                // so gaining 8 triggers the warning.
                var coinsThatFit = Character.BeltPouchSpaceRemaining / CurrencyHelper.GetCurrencyExchangeRate(chosenCurrency);

                if (button.ValueChange > 0 && Character.BeltPouchSpaceRemaining < button.ValueChange * CurrencyHelper.GetCurrencyExchangeRate(chosenCurrency))
                {
                    if (!await DisplayAlert("Not Enough Space", $"You can only fit {coinsThatFit} more {EnumUtils.StringValueOf(chosenCurrency)} out of the {button.ValueChange} available. "+ 
                        "The rest will be thrown away. Do you want to continue?",
                        "Yes",
                        "No"))
                    {
                        button.IsEnabled = true;
                        return;
                    }
                }

                // The full ValueChange is passed on; the warning above says the excess that does
                // not fit is thrown away.
                Character.ChangeCoinsAmmount(button.ValueChange, chosenCurrency);
            }
            
            // The gold flag is cleared only after coins have actually changed, so cancelling
            // leaves the gold task pending.
            ResetPageTitle();
            IsGoldSection = false;

            if (IsMealSection || IsLoseEnduranceSection || IsItemRemovalSection || IsDeleteBackpackItemSection)
            {
                return;
            }

            if (IsRandomSection)
            {
                RandomNumberButton.IsEnabled = true;
                return;
            }


            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Removes all of the character's money, then unlocks the exits unless an item-removal task
        /// is still pending.
        /// </summary>
        public void EraseAllMoney_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            IsGoldSection = false;

            Character.EraseAllMoney();

            if (IsItemRemovalSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Subtracts endurance points and decides the next step. Death (0 or below) opens the menu;
        /// otherwise a pending fight, item removal or random roll is unlocked in that order. The
        /// exits stay locked while other tasks remain.
        /// </summary>
        public void LoseEndurance(int points)
        {
            Character.EnduranceCurrent -= points;

            ResetPageTitle();

            if (Character.EnduranceCurrent <= 0)
            {
                ActionSheetHelper.ShowMenu(Character);
                return;
            }

            if (IsFightSection)
            {
                FightButton.IsEnabled = true;
                return;
            }

            if (IsRemoveItemSection)
            {
                RemoveItemButton.IsEnabled = true;
                return;
            }

            if (IsRandomSection)
            {
                RandomNumberButton.IsEnabled = true;
                return;
            }

            if (IsGoldSection || IsItemRemovalSection || IsMealSection || IsConfiscateItemsSection || IsLoseDisciplineSection || IsDeleteBackpackItemSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// After the fight page completes, reads the last recorded fight to decide the exits. Two
        /// book 9 cases use round counts, an evasion allows only the first exit, and a win unlocks
        /// a pending endurance loss or every exit except the evade one.
        /// </summary>
        public async void Fight_Clicked(object sender, EventArgs e)
        {
            var button = (FightButton)sender;
            button.IsEnabled = false;

            await FightAsync(button);

            BackpackButton.IsEnabled = true;

            // FightAsync completes only after the fight page has finished, so the last entry in
            // Fights is the fight just played.
            var fight = Character.Fights.ElementAt(Character.Fights.Count-1);

            ResetPageTitle();

            // In book 9 sections 66 and 265, a fight longer than 3 rounds jumps straight to
            // section 49; otherwise the first exit is enabled and the second disabled.
            if(Character.CurrentBook == 9)
            {
                if(CurrentSection == 66 || CurrentSection == 265)
                {
                    if (fight.Rounds > 3)
                    {
                        ReloadPage("sect49.htm", false);
                    } else
                    {
                        NextSectionButtons.ElementAt(0).IsEnabled = true;
                        NextSectionButtons.ElementAt(1).IsEnabled = false;
                    }

                    return;
                }
            }

            // In book 9 section 100 the limit is 6 rounds and the overflow target is section 50.
            if (Character.CurrentBook == 9 && CurrentSection == 100)
            {
                if (fight.Rounds > 6)
                {
                    ReloadPage("sect50.htm", false);
                }
                else
                {
                    NextSectionButtons.ElementAt(0).IsEnabled = true;
                    NextSectionButtons.ElementAt(1).IsEnabled = false;
                }

                return;
            }

            // An evaded fight is expected to have its evade exit first, so only that button is
            // enabled.
            if (fight.Evaded)
            {
                NextSectionButtons.ElementAt(0).IsEnabled = true;
                NextSectionButtons.ElementAt(1).IsEnabled = false;
            }
            else
            {
                if (IsLoseEnduranceSection)
                {
                    LoseEnduranceButton.IsEnabled = true;
                    IsFightSection = false;

                    return;
                }

                // The evade exit is identified by "EVADE" in its text and stays as it is after a
                // win.
                foreach (var next in NextSectionButtons
                    .Where(nsb => !nsb.Text.Contains("EVADE")))
                {
                    next.IsEnabled = next.SecondEnabledState;
                }
            }
        }

        /// <summary>
        /// Chooses between two exits by fight length: the first when the fight took at most
        /// RoundsForNextSection rounds, the second otherwise. With a limit of 4 and a 5-round fight
        /// only the second is enabled.
        /// </summary>
        public async void RoundsFight_Clicked(object sender, EventArgs e)
        {
            var button = (FightButton)sender;
            button.IsEnabled = false;

            await FightAsync(button);

            BackpackButton.IsEnabled = true;

            var fight = Character.Fights.ElementAt(Character.Fights.Count - 1);

            NextSectionButtons.ElementAt(0).IsEnabled = fight.Rounds <= button.RoundsForNextSection;
            NextSectionButtons.ElementAt(1).IsEnabled = fight.Rounds > button.RoundsForNextSection;

            ResetPageTitle();
        }

        /// <summary>
        /// Decides the exit after a single-round fight by comparing the endurance each side lost.
        /// The rule depends on whether the section has three or two exits and, for three, on
        /// whether the book is 9.
        /// </summary>
        public async void SingleRoundFight_Clicked(object sender, EventArgs e)
        {
            var button = (FightButton)sender;
            button.IsEnabled = false;

            await FightAsync(button);

            BackpackButton.IsEnabled = true;

            var fight = Character.Fights.ElementAt(Character.Fights.Count - 1);

            if (NextSectionButtons.Count == 3)
            {
                if(Character.CurrentBook != 9)
                {
                    // Outside book 9 the three exits mean: character lost more, enemy lost more,
                    // or equal losses. For example, losses of 2 and 4 enable only the second.
                    NextSectionButtons.ElementAt(0).IsEnabled = fight.ChaEndLoss > fight.EnemyEndLoss;
                    NextSectionButtons.ElementAt(1).IsEnabled = fight.ChaEndLoss < fight.EnemyEndLoss;
                    NextSectionButtons.ElementAt(2).IsEnabled = fight.ChaEndLoss == fight.EnemyEndLoss;
                }
                else
                {
                    // In book 9 the first exit means the enemy was killed, the second that the
                    // enemy survived without the character losing more, and the third that the
                    // character lost more.
                    NextSectionButtons.ElementAt(0).IsEnabled = fight.EnemyEND <= 0;
                    NextSectionButtons.ElementAt(1).IsEnabled = fight.EnemyEND > 0 && !(fight.ChaEndLoss > fight.EnemyEndLoss);
                    NextSectionButtons.ElementAt(2).IsEnabled = fight.ChaEndLoss > fight.EnemyEndLoss;
                }
            }
            else if (NextSectionButtons.Count == 2)
            {
                // With two exits the first is taken when the character lost no more than the
                // enemy, including ties.
                NextSectionButtons.ElementAt(0).IsEnabled = fight.ChaEndLoss <= fight.EnemyEndLoss;
                NextSectionButtons.ElementAt(1).IsEnabled = fight.ChaEndLoss > fight.EnemyEndLoss;
            }

            ResetPageTitle();
        }

        /// <summary>
        /// Opens the fight page and returns a task that finishes when the page completes the
        /// source. A non-zero DelayedChangeCS selects the constructor with a combat skill change
        /// that starts later; otherwise the immediate change and immunity values are passed.
        /// </summary>
        public Task<bool> FightAsync(FightButton button)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (button.DelayedChangeCS != 0)
            {
                Navigation.PushModalAsync(new FightPage(button.EnemyName, button.EnemyCS,
                button.EnemyEND, button.MindblastImmune, button.KaiSurgeImmune, button.DelayedChangeCS, button.DelayedChangeLength, button.DelayedChangeAfter, tcs,
                button.SectionNumber, _sectionParser.SpecialSections.KaiWeaponBonuses, button.EvasionLength));
            }
            else
            {
                Navigation.PushModalAsync(new FightPage(button.EnemyName, button.EnemyCS,
                button.EnemyEND, button.MindblastImmune, button.KaiSurgeImmune, button.ChangeCS, button.ChangeLength, button.Immunity, button.ImmunityLength, tcs,
                button.SectionNumber, _sectionParser.SpecialSections.KaiWeaponBonuses, button.EvasionLength));
            }

            return tcs.Task;
        }

        /// <summary>
        /// Offers meal items by name, with the cancel option used for the endurance penalty or a
        /// substitute text. After the choice, the meal flag is cleared and the next pending task or
        /// the exits are unlocked.
        /// </summary>
        public async void MealClicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.IsEnabled = false;

            var actions = new List<string>();

            var loseEnduranceText = "Lose 3 Endurance points";

            var eatMealText = "Eat a meal:";

            if (Character.HasActiveDiscipline(Disciplines.GrandHuntmastery))
            {
                if (SpecialConditionsHelper.CanUseHuntmastery(Character.CurrentBook, CurrentSection))
                {
                    loseEnduranceText = "Use Grand Huntmastery to get a meal";
                }
                else
                {
                    eatMealText = "Eat a meal (not possible to use Huntmastery):";
                }
            }

            if (Character.CurrentBook == 9 && CurrentSection == 347)
            {
                loseEnduranceText = "Use Kai Hunting Discipline to forage enough food";
            }

            // Meal names are de-duplicated through a set, so several identical rations appear once
            // in the sheet.
            var mealNames = Character.Items
                .Where(i => i.IsMeal)
                .Select(i => i.Name)
                .ToHashSet()
                .ToList();

            // Items usable with a meal are appended only when at least one real meal exists. They
            // are added to mealNames as well, so choosing them also runs UseItem.
            if (mealNames.Count > 0)
            {
                var mealsWithWater = Character.Items
                    .Where(i => i.UsableWithMeal)
                    .Select(i => i.Name)
                    .ToList();

                mealNames.AddRange(mealsWithWater);

                actions.AddRange(mealNames);
            }

            // Dismissing the sheet returns null, which re-enables the button and leaves the meal
            // task pending.
            var action = await DisplayActionSheet(eatMealText, loseEnduranceText, null, actions.ToArray());

            if (action == null)
            {
                button.IsEnabled = true;
                return;
            }
            else if (action == "Lose 3 Endurance points")
            {
                // Only this exact text costs 3 endurance. When the cancel option shows a
                // Huntmastery or foraging text, choosing it matches neither branch and no
                // endurance is lost.
                LoseEndurance(3);
            }
            else
            {
                // The first item with the chosen name is used and awaited before the title
                // refresh.
                if (mealNames.Contains(action))
                {
                    await Character.UseItem(Character.Items.First(i => i.Name == action));
                }

            }

            ResetPageTitle();

            IsMealSection = false;

            if (IsGoldSection || IsLoseEnduranceSection || IsItemRemovalSection || IsDeleteBackpackItemSection)
            {
                return;
            }

            // A section with a fight unlocks the fight after the meal rather than the exits.
            if(FightButton != null)
            {
                FightButton.IsEnabled = true;
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Restores the button's endurance gain and unlocks the fight if there is one. Otherwise
        /// the exits are unlocked unless a meal is still pending.
        /// </summary>
        public void RestoreEnduranceClicked(object sender, EventArgs e)
        {
            var button = (RestoreEnduranceButton)sender;
            button.IsEnabled = false;

            Character.RestoreEndurance(button.EnduranceGain);

            ResetPageTitle();

            if(FightButton != null)
            {
                FightButton.IsEnabled = true;
                return;
            }

            if (IsMealSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Removes every backpack item at once using a copied list, and labels the button to say
        /// so. The exits are unlocked unless a weapon, endurance or meal task is pending.
        /// </summary>
        public void EraseEverythingBackpack_Clicked(object sender, EventArgs e)
        {
            (sender as ButtonWithPadding).IsEnabled = false;
            
            var btn = sender as ButtonWithPadding;
            Character.RemoveItemRange(Character.BackpackObs.ToList());
            btn.Text = "YOUR BACKPACK IS NOW EMPTY";
            
            IsItemRemovalSection = false;

            if (IsWeaponRemovalSection || IsLoseEnduranceSection || IsMealSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// These four handlers delete a backpack item at a fixed position, or the last one;
        /// DeleteBackpackItemAt clamps the position to the backpack's size.
        /// </summary>
        public void DeleteFirstBackpackItem_Clicked(object sender, EventArgs e)
        {
            DeleteBackpackItemAt(0, sender);
        }

        public void DeleteLastBackpackItem_Clicked(object sender, EventArgs e)
        {
            DeleteBackpackItemAt(Character.BackpackObs.Count - 1, sender);
        }

        public void DeleteThirdBackpackItem_Clicked(object sender, EventArgs e)
        {
            DeleteBackpackItemAt(2, sender);
        }

        public void DeleteSecondBackpackItem_Clicked(object sender, EventArgs e)
        {
            DeleteBackpackItemAt(1, sender);
        }

        /// <summary>
        /// Removes two or three items at the button's indexes, one after another, so each index
        /// refers to the backpack as left by the previous removal. With A, B, C and indexes 0 and
        /// 1, A is removed and then C. The text names what was removed.
        /// </summary>
        public void DeleteBackpackItems_Clicked(object sender, EventArgs e)
        {
            var button = sender as BackpackRemoveButton;
            var name1 = DeleteBackpackItemAt(button.RemoveAtIndexes[0], sender);
            var name2 = DeleteBackpackItemAt(button.RemoveAtIndexes[1], sender);
            var name3 = "";

            if (button.RemoveAtIndexes.Count == 3)
            {
                name3 = DeleteBackpackItemAt(button.RemoveAtIndexes[2], sender);
            }

            if (string.IsNullOrEmpty(name2) && string.IsNullOrEmpty(name1) && string.IsNullOrEmpty(name3))
            {
                button.Text = "Your backpack is empty, no item was removed";
            }
            else if (string.IsNullOrEmpty(name2))
            {
                button.Text = name1  + " was removed from your backpack";
            }
            else if (string.IsNullOrEmpty(name1))
            {
                button.Text = name2 + " was removed from your backpack";
            }
            else if (string.IsNullOrEmpty(name3))
            {
                button.Text = name2 + " and " + name1 + " were removed from your backpack";
            }
            else
            {
                button.Text = name2 + ", " + name1 + ", and " + name3 + " were removed from your backpack";
            }
        }

        /// <summary>
        /// Removes one backpack item, sets the button text, clears the deletion flag and re-enables
        /// the Items button. The exits and the Stats button are unlocked unless a weapon,
        /// endurance, meal or remove-item task is pending. Returns the removed item's name, or an
        /// empty string for an empty backpack.
        /// </summary>
        private string DeleteBackpackItemAt(int index, object sender)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var text = "";

            if (Character.BackpackObs.Count != 0)
            {
                // An index past the end picks the last item: with 2 items and index 2, i becomes
                // 1.
                var i = index + 1 > Character.BackpackObs.Count ? Character.BackpackObs.Count - 1 : index;
                text = Character.BackpackObs.ElementAt(i < 0 ? 0 : i).Name;

                button.Text = text + " was removed from your backpack";

                Character.RemoveItem(Character.BackpackObs.ElementAt(i));
            }
            else
            {
                button.Text = "Your backpack is empty, no item was removed";
            }

            IsDeleteBackpackItemSection = false;
            BackpackButton.IsEnabled = true;

            if (IsWeaponRemovalSection || IsLoseEnduranceSection || IsMealSection || IsRemoveItemSection || IsDeleteBackpackItemSection)
            {
                return text;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }

            ActionChartButton.IsEnabled = true;

            return text;
        }

        /// <summary>
        /// Awards Nobles by parity of the random number: odd gives 4 and even gives 6, with 0
        /// counted as even. The exits are unlocked unconditionally.
        /// </summary>
        public async void RandomCoinsWin(object sender, EventArgs e)
        {
            var button = sender as Button;

            button.IsEnabled = false;

            var i = await RandomNumberHelper.GetRandomNumber();

            var odd = i % 2 == 0 ? false : true;

            button.Text = i.ToString() + " - " + (odd ? "ODD (you win 4 Nobles)" : "EVEN (you win 6 Nobles)");
            Character.ChangeCoinsAmmount((odd ? 4 : 6), CurrencyTypes.Nobles);

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }

            ResetPageTitle();
        }

        /// <summary>
        /// Removes the backpack item whose position matches the random number.
        /// </summary>
        public async void RandomItemLoss(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            var rand = await RandomNumberHelper.GetRandomNumber();
            var index = 0;

            // A roll of 0 removes the first item. A roll larger than the item count also falls
            // back to the first, and otherwise roll minus one is used: with 3 items a roll of 2
            // removes index 1.
            if (rand != 0)
            {
                index = Character.BackpackObs.Count < rand ? 0 : rand - 1;
            }
            
            DeleteBackpackItemAt(index, sender);
            ResetPageTitle();
        }

        /// <summary>
        /// Loses the button's odd or even endurance amount depending on the roll; 0 counts as even.
        /// </summary>
        public async void OddEvenEnduranceLoss_Clicked(object sender, EventArgs e)
        {
            var button = sender as OddEvenEnduranceLossButton;
            button.IsEnabled = false;

            var i = await RandomNumberHelper.GetRandomNumber();
            var odd = i % 2 == 0 ? false : true;
            var enduranceLoss = odd ? button.OddEnduranceLoss : button.EvenEnduranceLoss;

            button.Text = $"{i} - {(odd ? "ODD" : "EVEN")} (you lose {enduranceLoss} ENDURANCE)";
            LoseEndurance(enduranceLoss);

            IsLoseEnduranceSection = false;

            ResetPageTitle();
        }

        /// <summary>
        /// Computes an endurance loss from a random number plus modifiers and applies it through
        /// LoseEndurance.
        /// </summary>
        public async void RandomEnduranceLoss_Clicked(object sender, EventArgs e)
        {
            var button = (RandomEnduranceLossButton)sender;
            button.IsEnabled = false;

            var i = await RandomNumberHelper.GetRandomNumber();

            if(i == 0 && button.IsZeroTen)
            {
                i = 10;
            }

            var total = i + button.AdditionalPointsLoss;


            // A non-zero NoDeliveranceMalus adds a fixed 2 points when Deliverance is not active.
            // For example, a roll of 0 counted as 10, with AdditionalPointsLoss 1 and no
            // Deliverance, gives 13.
            if (button.NoDeliveranceMalus != 0 && !Character.HasActiveDiscipline(Disciplines.Deliverance))
            {
                total += 2;
            }

            if(button.DisciplineModifiers != null)
            {
                foreach (var (discipline, bonus) in button.DisciplineModifiers)
                {
                    if (Character.HasActiveDiscipline(discipline))
                    {
                        total += bonus;
                    }
                }
            }
            
            // Discipline modifiers can be negative, so the total is floored at 0 rather than
            // letting the loss add endurance.
            total = total < 0 ? 0 : total;
            button.Text = $"The number is {i}, you lose {total} ENDURANCE";
            LoseEndurance(total);

            IsLoseEnduranceSection = false;

            ResetPageTitle();
        }

        /// <summary>
        /// Rolls a number, applies discipline, item, endurance and manual modifiers, and then
        /// enables the next-section buttons whose number range contains the result. The button text
        /// shows the raw roll followed by the modified value in parentheses.
        /// </summary>
        public async void RandomClicked(object sender, EventArgs e)
        {
            var button = (RandomNumberButton)sender;
            button.IsEnabled = false;

            var i = await RandomNumberHelper.GetRandomNumber();

            if (i == 0 && button.IsZeroTen)
            {
                i = 10;
            }

            button.Text = i.ToString();

            //This little chunk takes care of any cs bonus
            if (button.DoubleDisciplineBonusAnd != 0)
            {
                // The "and" bonus needs every listed discipline: the intersection count must equal
                // the list's length.
                if (Character.Disciplines.Select(d => d).Intersect(button.Disciplines).Count() == button.Disciplines.Count)
                {
                    i += button.DoubleDisciplineBonusAnd;
                }
            } else if (button.DoubleDisciplineBonusOr != 0)
            {
                // The "or" bonus needs at least one listed discipline.
                if (Character.Disciplines.Select(d => d).Intersect(button.Disciplines).Any())
                {
                    i += button.DoubleDisciplineBonusOr;
                }
            }
            else
            {
                // Otherwise each listed discipline has its own bonus at the same position in
                // DisciplineBonuses, so bonusIt advances for every discipline even when its bonus
                // is not added.
                var bonusIt = 0;
                foreach (var discipline in button.Disciplines)
                {
                    var addBonus = true;
                    var bowBonus = false;
                    if (discipline == Disciplines.GrandWeaponmastery)
                    {
                        // For Grand Weaponmastery a helper decides whether the bonus applies here
                        // and, through bowBonus, whether the best bow's ChangeCS is added as well.
                        addBonus = SpecialConditionsHelper.UseWeaponMasteryRandomBonus(Character.CurrentBook, Character.CurrentSection,Character, out bowBonus);
                    }

                    if (Character.HasActiveDiscipline(discipline))
                    {
                        if (addBonus)
                        {
                            i += button.DisciplineBonuses.ElementAt(bonusIt);
                        }
                    }
                    if (bowBonus)
                    {
                        var bows = Character.Items.Where(item => item.IsBow()).ToList();
                        if(bows.Any())
                            i += bows.Max(item => item.ChangeCS);
                    }
                    bonusIt++;
                }
            }

            // Item bonuses count only items that are present and not confiscated.
            foreach (var itemBonus in button.ItemBonuses)
            {
                if (Character.Items.Exists(it => !it.IsConfiscated && it.Name == itemBonus.Key))
                {
                    i += itemBonus.Value;
                }
            }

            // Endurance-based modifiers check the high threshold first; the low one applies only
            // when the high one is unset or not reached.
            if (button.IsRandomEndurance)
            {
                if (button.EndHighValue != 0 && Character.EnduranceCurrent >= button.EndHighValue)
                {
                    i += button.EndHighChange;
                }
                else if (button.EndLowValue != 0 && Character.EnduranceCurrent <= button.EndLowValue)
                {
                    i += button.EndLowChange;
                }
            }

            // AdditionalModifiers holds values typed into entry fields, such as crowns given in
            // EnhanceEntry_Completed or endurance deducted in EnduranceEntry_Completed.
            i += button.AdditionalModifiers;

            button.Text += $" ({i})";

            int count = 0;

            // Negative totals are treated as 0 when matching ranges, although the button text
            // still shows the negative value.
            if (i < 0)
            {
                i = 0;
            }

            foreach (var next in NextSectionButtons)
            {
                //This little chunk calculate the paragraph number
                int first = 0, second = 100;
                // Ranges are read from the button text before the first comma, or before "TURN TO"
                // when there is no comma. "If your total is 0-4, turn to 123" yields the numbers 0
                // and 4.
                var numbers = Regex.Matches(
                    next.Text
                        .Split(new string[] {Regex.IsMatch(next.Text, ",") ? "," : "TURN TO"}, StringSplitOptions.None)[
                            0], @"\d+").OfType<Match>().Select(m => m.Value).ToList();
                if (numbers.Count == 0)
                {
                    continue;
                }
                
                // A single number means an open range: the first such button covers 0 up to it and
                // later ones cover it up to 100. In book 7 section 47 it means that exact number.
                // For example, "10 or higher" on a later button gives 10 to 100.
                if (numbers.Count == 1)
                {
                    if (Character.CurrentBook == 7 && CurrentSection == 47)
                    {
                        first = second = Int32.Parse(numbers[0]);
                    }
                    else if (count == 0)
                    {
                        second = Int32.Parse(numbers[0]);
                    }
                    else
                    {
                        first = Int32.Parse(numbers[0]);
                    }
                }
                else
                {
                    first = Int32.Parse(numbers[0]);
                    second = Int32.Parse(numbers[1]);
                }

                // Enable the button if it is the winner
                if (i >= first && i <= second)
                {
                    // More than one button can be enabled when ranges overlap; buttons whose range
                    // misses the result keep their current state.
                    next.IsEnabled = next.SecondEnabledState;
                }

                count++;
            }

            ResetPageTitle();
        }

        /// <summary>
        /// Even results, including 0, enable only the first exit and odd results only the second.
        /// </summary>
        public async void OddEvenRandom_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var i = await RandomNumberHelper.GetRandomNumber();
            var odd = i % 2 == 0 ? false : true;

            button.Text = $"{i} - {(odd ? "ODD" : "EVEN")}";

            NextSectionButtons[0].IsEnabled = !odd;
            NextSectionButtons[1].IsEnabled = odd;
        }

        /// <summary>
        /// Returns confiscated items to the character and unlocks the exits.
        /// </summary>
        public void RetrieveConfiscatedItems_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "Items retrieved";

            Character.RetrieveConfiscatedItems();

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }

            ResetPageTitle();
        }

        /// <summary>
        /// Confiscates either the button's single item or a whole group, then unlocks the exits
        /// unless an endurance loss is pending.
        /// </summary>
        public void ConfiscateItems_Clicked(object sender, EventArgs e)
        {
            var button = sender as ConfiscateItemsButton;
            button.IsEnabled = false;

            button.Text = "Items confiscated";

            var items = new List<Item>();

            if (button.ConfiscatedItem != null)
            {
                items.Add(button.ConfiscatedItem);
            } else {
                // The group is every non-confiscated item in the listed storage types, plus any
                // item with a Kai weapon type regardless of its storage or confiscated state.
                items = Character.Items
                    .Where(item => (!item.IsConfiscated && button.ConfiscatedStorageTypes.Contains(item.StorageType)) || item.KaiWeaponType != null).ToList();
            }

            Character.ConfiscateItems(items);

            ResetPageTitle();

            IsConfiscateItemsSection = false;

            if (IsLoseEnduranceSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Marks the Kai weapon as confiscated when the character has one; the button text changes
        /// either way.
        /// </summary>
        public void ConfiscateKaiWeapon_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            (sender as Button).Text = "Kai Weapon marked as lost";

            if(Character.KaiWeapon != null)
            {
                Character.ConfiscateItems(new List<Item> { Character.KaiWeapon });
            }


            ResetPageTitle();

            IsConfiscateItemsSection = false;

            if (IsLoseEnduranceSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Removes one chosen weapon and then the first backpack item, which also overwrites this
        /// button's text. The weapon flag is cleared and the fight unlocked even when the player
        /// chooses "Return".
        /// </summary>
        public async void DeleteBackpackItemAndWeapon_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var itemsToRemove = Character.Items.Where(it => it.StorageType == StorageType.Weapon).ToList();

            var name = await DisplayActionSheet("Erase weapon","Return",null,itemsToRemove.Select(it => it.Name).ToArray());
            if (name != null && name != "Return")
            {
                Character.RemoveItem(name);
                DeleteFirstBackpackItem_Clicked(sender, e);
            } else
            {
                button.IsEnabled = true;
            }

            IsWeaponRemovalSection = false;
            FightButton.IsEnabled = true;
        }

        /// <summary>
        /// Removes the first weapon, if any, and unlocks the fight. Removing a bow also sets arrows
        /// to 0.
        /// </summary>
        public void RemoveFirstWeapon_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            if (Character.WeaponsObs.Count == 0)
            {
                button.Text = "YOU HAVE NO WEAPONS";
            }
            else
            {
                var weapon = Character.WeaponsObs[0];
                
                button.Text = weapon.Name + " WAS REMOVED";
                if (weapon.IsBow())
                {
                    Character.Arrows = 0;
                }
                Character.RemoveItem(Character.WeaponsObs[0]);
            }

            FightButton.IsEnabled = true;
        }

        /// <summary>
        /// Offers every weapon for removal; RemoveWeaponNoBow_Clicked offers the same list without
        /// bows.
        /// </summary>
        public void RemoveWeapon_Clicked(object sender, EventArgs e)
        {
            var weapons = Character.Items.Where(it => it.StorageType == StorageType.Weapon).ToList();
            RemoveWeaponDialog(sender as Button, weapons);
            

        }

        public void RemoveWeaponNoBow_Clicked(object sender, EventArgs e)
        {
            var weapons = Character.Items.Where(it => it.StorageType == StorageType.Weapon && !it.IsBow()).ToList();

            RemoveWeaponDialog(sender as Button, weapons);
        }

        /// <summary>
        /// Removes the chosen weapon by name and clears the weapon flag. The exits are unlocked
        /// unless an item-removal or backpack-deletion task is pending; "Return" re-enables the
        /// button.
        /// </summary>
        private async void RemoveWeaponDialog(Button button, List<Item> weapons)
        {
            button.IsEnabled = false;

            var name = await DisplayActionSheet("Erase weapon", "Return", null,
                weapons.Select(it => it.Name).ToArray());

            if (name != null && name != "Return")
            {
                Character.RemoveItem(name);
                IsWeaponRemovalSection = false;
                button.Text = name + " REMOVED";

                if (IsItemRemovalSection || IsDeleteBackpackItemSection)
                {
                    return;
                }

                foreach (var next in NextSectionButtons)
                {
                    next.IsEnabled = next.SecondEnabledState;
                }
            }
            else
            {
                button.IsEnabled = true;
            }
        }

        public async void RemoveBackpackItem_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            
            await ChooseBackpackItemToRemove(button);
        }

        /// <summary>
        /// Asks for two removals in a row; the second prompt appears only if the backpack still has
        /// items after the first.
        /// </summary>
        public async void RemoveTwoBackpackItems_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;

            await ChooseBackpackItemToRemove(button);

            //If removed the only item
            if (Character.BackpackObs.Count >= 1)
            {
                await ChooseBackpackItemToRemove(button);
            }

        }

        /// <summary>
        /// Shows the backpack items by name and removes the chosen one. "Return" or dismissal
        /// re-enables the button without removing anything.
        /// </summary>
        private async Task ChooseBackpackItemToRemove(Button button)
        {
            button.IsEnabled = false;

            var name = await DisplayActionSheet("Remove backpack item", "Return", null,
                Character.BackpackObs.Select(it => it.Name).ToArray());
            if (name != null && name != "Return")
            {
                Character.RemoveItem(name);
                button.Text = name + " REMOVED";

                if (IsItemRemovalSection || IsDeleteBackpackItemSection)
                {
                    return;
                }

                foreach (var next in NextSectionButtons)
                {
                    next.IsEnabled = next.SecondEnabledState;
                }
            }
            else
            {
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Deactivates the chosen discipline, mapped from its display string back to the enum. The
        /// exits are unlocked unless an item, backpack or endurance task is pending.
        /// </summary>
        public async void LoseDiscipline_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var name = await DisplayActionSheet("Forfeit Discipline", "Return", null,
                EnumUtils.StringValuesOfDisciplines(Character.Disciplines).ToArray());

            if (name != null && name != "Return")
            {
                Character.DeactivateDiscipline((Disciplines)EnumUtils.EnumValueOf(name, typeof(Disciplines)));
                ResetPageTitle();

                IsLoseDisciplineSection = false;
                button.Text = name.ToUpper() + " FORFEITED";

                if (IsItemRemovalSection || IsDeleteBackpackItemSection || IsLoseEnduranceSection)
                {
                    return;
                }

                foreach (var next in NextSectionButtons)
                {
                    next.IsEnabled = next.SecondEnabledState;
                }
            }
            else
            {
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// These three handlers adjust arrows or coins through the character and then unlock the
        /// exits unless listed pending tasks remain.
        /// </summary>
        public void ReplenishArrows_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            Character.ReplenishArrows();

            if (IsItemRemovalSection || IsDeleteBackpackItemSection || IsLoseEnduranceSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        public void EraseHalfArrows_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            Character.EraseHalfArrows();

            if (IsLoseEnduranceSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        public void EraseHalfCoins_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            Character.EraseHalfCoins();

            if (IsLoseEnduranceSection)
            {
                return;
            }

            foreach (var next in NextSectionButtons)
            {
                next.IsEnabled = next.SecondEnabledState;
            }
        }

        /// <summary>
        /// Builds a label and entry row for one of the typed inputs. The type selects the label
        /// text and the validation and completion handlers attached to the entry.
        /// </summary>
        public StackLayout CreateEntryLayout(EntryLayoutType type)
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            };

            layout.Children.Add(label);

            var entry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Red
            };

            if (type == EntryLayoutType.Endurance)
            {
                label.Text = "Deduct endurance (type 0 to not deduct anything): ";
                entry.TextChanged += OnEnduranceTextChanged;
                entry.Completed += EnduranceEntry_Completed;
            } else if (type == EntryLayoutType.Donation)
            {
                // The donation minimum shown is 3, or all the crowns held when fewer than 3.
                label.Text = $"Donate crowns (minimum {(Character.GoldCrowns < 3 ? Character.GoldCrowns : 3)}): ";
                entry.TextChanged += OnCoinsTextChanged;
                entry.Completed += DonationEntry_Completed;
            }
            else if (type == EntryLayoutType.Coins)
            {
                label.Text = "Place crowns: ";
                entry.TextChanged += OnCoinsTextChanged;
                entry.Completed += CoinsEntry_Completed;
            }
            else if (type == EntryLayoutType.RandomNumberEnhance)
            {
                label.Text = "Give crowns: ";
                entry.TextChanged += OnCoinsTextChanged;
                entry.Completed += EnhanceEntry_Completed;
            } else if (type == EntryLayoutType.Wager)
            {
                label.Text = "Wager Gold Crowns and Rens: ";
                entry.TextChanged += OnWagerTextChanged;
                entry.Completed += WagerEntry_Completed;
            }

            layout.Children.Add(entry);
            return layout;
        }

        /// <summary>
        /// Accepts a donation only under the shown rule: with 3 or more crowns at least 3,
        /// otherwise exactly all the crowns held. Text that does not parse counts as 0. With 2
        /// crowns only 2 is accepted, and a rejected amount re-enables the entry.
        /// </summary>
        public void DonationEntry_Completed(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            entry.IsEnabled = false;
            int.TryParse(entry.Text, out var amount);

            if ((Character.GoldCrowns >= 3 && amount < 3) || (Character.GoldCrowns < 3 && Character.GoldCrowns != amount))
            {
                entry.IsEnabled = true;
                return;
            }

            NextSectionButtons.ElementAt(0).IsEnabled = true;
            Character.ChangeCoinsAmmount(amount * -1, CurrencyTypes.GoldCrowns);

            ResetPageTitle();
        }


        /// <summary>
        /// Each crown spent restores one endurance point, and the first exit is unlocked. An empty
        /// entry spends nothing.
        /// </summary>
        public void CoinsEntry_Completed(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            entry.IsEnabled = false;
            var i = string.IsNullOrEmpty(entry.Text) ? 0 : int.Parse(entry.Text);

            NextSectionButtons.ElementAt(0).IsEnabled = true;
            Character.ChangeCoinsAmmount(i * -1, CurrencyTypes.GoldCrowns);
            Character.RestoreEndurance(i);

            ResetPageTitle();
        }

        /// <summary>
        /// The crowns given are deducted and stored as AdditionalModifiers, so they are added to
        /// the next roll in RandomClicked, whose button is unlocked here.
        /// </summary>
        public void EnhanceEntry_Completed(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            entry.IsEnabled = false;
            var i = string.IsNullOrEmpty(entry.Text) ? 0 : int.Parse(entry.Text);

            RandomNumberButton.AdditionalModifiers = i;
            Character.ChangeCoinsAmmount(i * -1, CurrencyTypes.GoldCrowns);

            RandomNumberButton.IsEnabled = true;
            ResetPageTitle();
        }

        /// <summary>
        /// Records the wager and deducts it. Gold Crowns are used first, and any shortfall is
        /// divided by RensRate and taken from Rens, truncated to a whole number. Then the riddle or
        /// the exits are unlocked.
        /// </summary>
        public void WagerEntry_Completed(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            entry.IsEnabled = false;

            if (string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.IsEnabled = true;
                return;
            }

            var i = int.Parse(entry.Text);

            Character.GoldCrownsWagered = i;
            
            if (Character.GoldCrowns < i)
            {
                var diff = (i - Character.GoldCrowns) / CurrencyHelper.RensRate;
                Character.GoldCrowns = 0;
                Character.Rens -= (int)diff;
            }
            else
            {
                Character.ChangeCoinsAmmount(i * -1, CurrencyTypes.GoldCrowns);
            }

            // When a riddle follows, it is unlocked and the first exit disabled; otherwise every
            // exit takes its SecondEnabledState.
            if (RiddleButton != null)
            {
                RiddleButton.IsEnabled = true;
                NextSectionButtons[0].IsEnabled = false;
            }
            else
            {
                foreach (var next in NextSectionButtons)
                {
                    next.IsEnabled = next.SecondEnabledState;
                }
            }

            ResetPageTitle();
        }

        /// <summary>
        /// Trims the last typed character while the text is not a number, or when it exceeds the
        /// Gold Crowns held. Setting Text raises this event again. With 12 crowns, typing "15"
        /// becomes "1". When the character holds no crowns the amount is not capped.
        /// </summary>
        public void OnCoinsTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            var text = entry.Text;
            var num = 0;

            if (text.Length != 0 && !int.TryParse(text, out num))
            {
                text = text.Remove(text.Length - 1);
                entry.Text = text;
            }
            else
            {
                if (num > Character.GoldCrowns && Character.GoldCrowns != 0)
                {
                    text = text.Remove(text.Length - 1);
                    entry.Text = text;
                }
            }
        }

        /// <summary>
        /// num starts at -1, so empty text is left alone while "0" is trimmed away. Amounts above
        /// the Gold Crowns plus Rens times RensRate are trimmed the same way.
        /// </summary>
        public void OnWagerTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            var text = entry.Text;
            int num = -1;

            if (text.Length != 0 && !int.TryParse(text, out num))
            {
                text = text.Remove(text.Length - 1);
                entry.Text = text;
            }
            else
            {
                if((num == 0 || num > Character.GoldCrowns + (Character.Rens * CurrencyHelper.RensRate)))
                {
                    text = text.Remove(text.Length - 1);
                    entry.Text = text;
                }

            }
        }

        /// <summary>
        /// The deducted endurance is also stored as AdditionalModifiers, so it is added to the
        /// random number in RandomClicked, which is unlocked here.
        /// </summary>
        public void EnduranceEntry_Completed(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            entry.IsEnabled = false;

            if (string.IsNullOrEmpty(entry.Text))
            {
                entry.IsEnabled = true;                
                return;
            }

            RandomNumberButton.IsEnabled = true;
            var i = int.Parse(entry.Text);
            Character.EnduranceCurrent -= i;

            RandomNumberButton.AdditionalModifiers = i;
            ResetPageTitle();
        }

        /// <summary>
        /// Amounts equal to or above current endurance are trimmed, so the player cannot deduct
        /// enough to reach 0.
        /// </summary>
        public void OnEnduranceTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            var text = entry.Text;
            var num = 0;

            if (text.Length != 0 && !int.TryParse(text, out num))
            {
                text = text.Remove(text.Length - 1);
                entry.Text = text;
            }
            else
            {
                if (num >= Character.EnduranceCurrent)
                {
                    text = text.Remove(text.Length - 1);
                    entry.Text = text;
                }
            }
        }

        //Disable system back button
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so this page is left only through
            // its own buttons.
            return true;
        }

        /// <summary>
        /// Grand Huntmastery lowers the roll by 2 before it is looked up. A result of 3 or less
        /// costs 3 endurance, 4 to 6 costs 5, 7 to 8 costs 7, and 9 or more opens the menu instead.
        /// For example, a roll of 9 with Huntmastery gives 7 and costs 7.
        /// </summary>
        public async void Book9Section145Random_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var i = await RandomNumberHelper.GetRandomNumber();

            var res = Character.HasActiveDiscipline(Disciplines.GrandHuntmastery) ? i - 2 : i;

            if (res <= 3)
            {
                LoseEndurance(3);
            }
            else if (res >= 4 && res <= 6)
            {
                LoseEndurance(5);
            }
            else if (res >= 7 && res <= 8)
            {
                LoseEndurance(7);
            }
            else
            {
                ActionSheetHelper.ShowMenu(Character);
            }

            button.Text = $"The number is {i} ({res})";

        }
    }
}
