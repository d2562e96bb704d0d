/*
 * Runs a step-by-step character creation wizard on a single page by swapping a fresh StackLayout
 * into one ScrollView for each step and filling it from HTML sections of the current book, which
 * GetMainText fetches. A new character, meaning one with an empty SectionHistory, first chooses
 * between quick and custom. The quick path applies a fixed loadout, shows a summary and goes to
 * the start screen. The custom path runs story, stats, disciplines, items, Kai level, improved
 * disciplines and then start; a returning character runs the same chain from story to disciplines
 * without the stats step. Every step changes the shared _character in place, and flags and "NEXT"
 * button fields link each step to its handlers. Starting the game saves the character, creates
 * checkpoint 1 and replaces the application's main page.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.Helpers;
using System.Net;
using HtmlAgilityPack;
using Application = Xamarin.Forms.Application;
using Stream = System.IO.Stream;
using LoneWolf.UIL.Pages;
using Helpers;
using LoneWolf.Helpers;
using LoneWolf.Helpers.Alerts;

namespace LoneWolf.Droid.UIL.Pages
{
    /// <summary>
    /// The page itself is never replaced during the wizard; only _mainScrollView.Content changes,
    /// so detail pages pushed from a step return to whichever step is showing.
    /// </summary>
    public class CharacterCreationPage : ContentPage
    {
        #region Private fields
        /// <summary>
        /// This is the same object as App.CurrentCharacter, and every handler changes it directly;
        /// DataManager.UpdateCharacterWithChildren is called only when the game starts.
        /// </summary>
        private readonly Character _character;
        /// <summary>
        /// Filled in CreateDisciplinesLayout in Disciplines enum order and then consumed by
        /// position as h5 headings appear, so the enum order has to match the order of the headings
        /// in the HTML.
        /// </summary>
        private readonly List<PickDisciplineButton> _disciplineButtons;
        /// <summary>
        /// One button per entry from EquipmentHelper.GetStartingEquipment, in that order;
        /// CreateItemsLayout places them by position next to the "li" entries of the equipment
        /// page.
        /// </summary>
        private readonly List<ItemButton> _itemButtons;
        /// <summary>
        /// Counts the starting items currently chosen; ItemButton_Clicked locks the unchosen
        /// buttons when it reaches 5. It is separate from the local itemCounter in
        /// CreateItemsLayout, which only tracks button placement.
        /// </summary>
        private int _itemCounter;
        private Button _startGameButton;
        /// <summary>
        /// Created disabled in CreateStatsLayout; each roll handler enables it once both
        /// CombatSkillBase and EnduranceBase are non-zero.
        /// </summary>
        private Button _statsNextButton;
        /// <summary>
        /// Created disabled in CreateDisciplinesLayout and toggled by PickDiscipline_Clicked
        /// against the CompletedBooksCount + 5 threshold.
        /// </summary>
        private Button _disciplinesNextButton;
        /// <summary>
        /// Set only when CreateEquipmentUsageLayout draws into _mainLayout; CheckItemsState reads
        /// it, so it must exist before the gold or Kai weapon handlers can run.
        /// </summary>
        private Button _itemsNextButton;
        private readonly ScrollView _mainScrollView;
        /// <summary>
        /// ClearView reassigns this field at every step, and the Equals(_mainLayout, layout) checks
        /// compare against whichever instance is current when they run.
        /// </summary>
        private StackLayout _mainLayout;
        /// <summary>
        /// Set by picking a Kai weapon, or set straight away for a returning character, who keeps
        /// the weapon from an earlier book.
        /// </summary>
        private bool _kaiWeaponDone;
        /// <summary>
        /// Set once the gold roll is done; together with _kaiWeaponDone it gates the items "NEXT"
        /// button.
        /// </summary>
        private bool _goldDone;
        /// <summary>
        /// Fixed in the constructor and used to choose the branch at several steps: stats or
        /// disciplines after the story, the Kai weapon picker, and where the gold button is
        /// inserted.
        /// </summary>
        private readonly bool _isNewCharacter;
        #endregion

        #region Constructors
        public CharacterCreationPage()
        {
            Title = " Character creation";
            Padding = new Thickness(20, 20, 20, 20);

            _disciplineButtons = new List<PickDisciplineButton>();
            _itemButtons = new List<ItemButton>();
            _character = App.CurrentCharacter;

            // With a null SectionHistory, the null-conditional gives a null Count, which is not
            // equal to 0, so that character is handled as a returning one.
            _isNewCharacter = _character.SectionHistory?.Count == 0;

            if (_isNewCharacter)
            {
                // A new character gets checkpoint 0 before any choice is made; checkpoint 1 is
                // created only in StartGameButton_Clicked.
                ProfileManager.CreateCheckpoint(_character, 0);
            }

            _mainScrollView = new ScrollView
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };
            _mainLayout = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            // A new character first sees the quick/custom choice. A returning character goes
            // straight to the story, which CreateStoryLayout fills into the constructor's own
            // layout after its fetch completes.
            if (_isNewCharacter)
            {
                CreateInitialLayout();
            }
            else
            {
                CreateStoryLayout(_mainLayout);
            }

            _mainScrollView.Content = _mainLayout;
            Content = _mainScrollView;
        }
        #endregion

        /// <summary>
        /// Builds the first screen for a new character. It adds to the layout created in the
        /// constructor, so no ClearView is needed here; each button clears the view on its own
        /// path.
        /// </summary>
        private void CreateInitialLayout()
        {
            _mainLayout.Children.Add(new Label
            {
                Text = "Choose Character",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });

            var quickCharButton = new ButtonWithPadding
            {
                Text = "QUICK CHARACTER"
            };
                // The quick path does not clear here, because CreateQuickCharacterLayout calls
                // ClearView itself before it changes the character.
                quickCharButton.Clicked += (sender, args) =>
                {
                    Analytics.TrackEvent("Quick character selected");
                    CreateQuickCharacterLayout();
                };
            _mainLayout.Children.Add(quickCharButton);
            _mainLayout.Children.Add(new Label
            {
                Text = "Choose this option if you want to jump straight into the game with a character that is optimized for initial books, which are rather difficult. If you still find the adventure hard to complete, you can try using the manual random number selection or purchase a save slot. You will be able to customize your character in the next adventure.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            var customCharButton = new ButtonWithPadding
            {
                Text = "CUSTOM CHARACTER"
            };
                customCharButton.Clicked += (sender, args) =>
                {
                    // ClearView runs before CreateStoryLayout receives _mainLayout, so the story
                    // gets the fresh instance and passes the Equals check that adds its "NEXT"
                    // button.
                    ClearView();
                    Analytics.TrackEvent("Custom character selected");
                    CreateStoryLayout(_mainLayout);
                };
            _mainLayout.Children.Add(customCharButton);
            _mainLayout.Children.Add(new Label
            {
                Text = "Choose this option if you want to create a custom character. Be prepared that you might need to restart the book a few times to recreate your character with different abilities.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
        }

        /// <summary>
        /// Applies the fixed quick-start loadout by adding to the character's existing collections:
        /// five disciplines, sword and bow mastery, five items plus the night-type Kai weapon,
        /// arrows, stats and gold. The summary labels in CreateQuickCharacterLayout repeat these
        /// numbers as text, so both places must change together.
        /// </summary>
        private void CreateQuickCharacter()
        {
            _character.Disciplines.Add(Disciplines.Deliverance);
            _character.Disciplines.Add(Disciplines.KaiAlchemy);
            _character.Disciplines.Add(Disciplines.GrandHuntmastery);
            _character.Disciplines.Add(Disciplines.KaiSurge);
            _character.Disciplines.Add(Disciplines.GrandWeaponmastery);
            _character.MasteredWeapons.AddRange(new List<WeaponType> { WeaponType.Sword, WeaponType.Bow });
            // Single throws unless exactly one Kai weapon has KaiWeaponType FightType.Night.
            Item kaistar = EquipmentHelper.GetKaiWeapons().Single(w => w.KaiWeaponType == FightType.Night);
            List<Item> startingItems = new List<Item>
            {
                new Item("Rope", StorageType.Backpack) {Size = 2},
                Item.CreateHealingPotion(0, "Potion of Laumspur", 4),
                Item.CreateQuiver(0),
                new Item("Bow", StorageType.Weapon) {WeaponType = WeaponType.Bow},
                kaistar,
                new Item("Axe", StorageType.Weapon, ItemStatus.Equip) {WeaponType = WeaponType.Axe}
            };
            // Six arrows go with the quiver, the same amount ItemButton_Clicked adds when a
            // "Quiver" is chosen on the custom path.
            _character.Arrows += 6;
            _character.AddItemRange(startingItems);
            // The Kai weapon is equipped explicitly after the items are added; the axe carries
            // ItemStatus.Equip from its constructor.
            _character.EquipWeapon(kaistar);
            // Fixed stats replace the rolls of the custom path, where rolling gives roll + 25 and
            // roll + 30. The labels below state 32 and 33.
            _character.CombatSkillBase = 32;
            _character.EnduranceBase = 33;
            _character.ChangeCoinsAmmount(25, CurrencyTypes.GoldCrowns);
        }

        /// <summary>
        /// Changes the character first and then draws a static summary. The "NEXT" button goes
        /// straight to CreateStartGameLayout, so the stats, disciplines, items, Kai level and
        /// improved disciplines steps are all skipped.
        /// </summary>
        private async void CreateQuickCharacterLayout()
        {
            ClearView();

            // Must run after ClearView and before the summary is drawn; calling this method again
            // would add the loadout a second time to the same character.
            CreateQuickCharacter();
            #region Adventure Sheet

            _mainLayout.Children.Add(new Label
            {
                Text = "The Story So Far...",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "The Moonstone is a legendary artefact that was created by the god-like Shianti. It contains the might of all their magic and wisdom, the sum of their divine knowledge. Lone Wolf—Supreme Master of the Kai—has succeeded in retrieving it from the clutches of Naar, the King of the Darkness.\n\nNow the Moonstone must be returned to its creators who are exiled upon the remote Isle of Lorn in Southern Magnamund. Someone must take the fabled artefact to the Shianti and Lone Wolf has chosen you, the most promising warrior among the ranks of the New Order Kai, to carry out this vital mission. Armed with the special weapons and skills of a New Order Grand Master, you embark upon a secret voyage to the distant Isle of Lorn. However, your mission quickly becomes a life-and-death struggle when you encounter intrigue and deadly danger en route.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            var storyButton = new ButtonWithPadding
            {
                Text = "READ FULL STORY"
            };
            // The story is built into a separate layout and not into _mainLayout, so
            // CreateStoryLayout adds no "NEXT" button to it. Because that method is async void,
            // the layout may still be filling when the button is pressed, and the pushed page
            // shows whatever has loaded by then.
            var storyLayout = new StackLayout();
                CreateStoryLayout(storyLayout);
                storyButton.Clicked += async (sender, args) =>
                {
                    await Navigation.PushAsync(new EmptyScrollPage(storyLayout, "The Story So Far..."));
                };
            _mainLayout.Children.Add(storyButton);
            _mainLayout.Children.Add(new Label
            {
                Text = "Stats",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "During the years you have spent in training at the Kai Monastery, you have devoted yourself to further developing your fighting prowess (COMBAT SKILL) and physical stamina (ENDURANCE). Your training provided you with COMBAT SKILL of 32 and ENDURANCE of 33.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "New Order Disciplines",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "After years of martial training and study at the Kai Monastery, and by the rigorous practice of the teachings of your illustrious mentor—Kai Supreme Master Lone Wolf—you have achieved the noble rank of Kai Grand Master Senior. Your present rank of Kai Grand Master Senior means that you have mastered five of the New Order Grand Master Disciplines",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Deliverance (Advanced Curing)",
                FontAttributes = FontAttributes.Bold,
                FontSize = 27
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "If, while in combat, their ENDURANCE is reduced to 8 points or less, they can draw upon their mastery to restore 20 ENDURANCE points. This emergency ability can only be used once per adventure.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Grand Weaponmastery",
                FontAttributes = FontAttributes.Bold,
                FontSize = 27
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "When you enter combat armed with one of your Grand Master weapons (sword and bow), you may add 5 points to your COMBAT SKILL.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Grand Huntmastery",
                FontAttributes = FontAttributes.Bold,
                FontSize = 27
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "You are able to see in total darkness and they possess great natural speed and agility. You also have a superb sense of touch and taste. You will not need to tick off a Meal when instructed to eat.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Kai-alchemy",
                FontAttributes = FontAttributes.Bold,
                FontSize = 27
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "You have mastered the elementary spells of the Brotherhood of the Crystal Star. These spells include Lightning Hand, Levitation, and Mind Charm.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Kai-surge",
                FontAttributes = FontAttributes.Bold,
                FontSize = 27
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "When using their psychic ability to attack an enemy, New Order Grand Masters may add 8 points to their COMBAT SKILL. For every round in which Kai-surge is used, they need only deduct 1 ENDURANCE point. Grand Masters have the option of using a weaker form of psychic attack called Mindblast. When using this lesser attack, they may add 4 points to their COMBAT SKILL without loss of ENDURANCE points (Kai-surge and Mindblast cannot be used simultaneously). New Order Grand Masters cannot use Kai-surge if their ENDURANCE score falls to 6 points or below.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Additional Magnakai Discipline",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Curing",
                FontAttributes = FontAttributes.Bold,
                FontSize = 27
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "You are able to restore ENDURANCE points lost as a direct result of combat. You may restore 1 ENDURANCE point for every numbered section of the book you pass through in which you are not involved in further combat. The maximum number of ENDURANCE points that can be restored in this way is limited to 10 per adventure.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Equipment",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Before you leave Holmgard on the first stage of your long voyage to Elzian, you acquire a map of your sea route and a pouch with 25 Gold Crowns (maximum is 50).\n\nYou have also acquired the following: bow, quiver with 6 arrows, healing potion, rope, and axe.",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Kai Weapon",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "In recognition of your rank and achievement, you have been given the 'Kaistar' sword, a magical sword that will add +5 points to your COMBAT SKILL, and additional 2 points when the sword is used at night (this will happen automatically).",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "The Game Rules",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            _mainLayout.Children.Add(new Label
            {
                Text = "Item usage differs for each item type, you will either be able to use them through your inventory or be prompted to use it during your adventure. Some items can only be used during a fight.\n\nFights are based on comparing your combat skill with the combat skill of your enemy. The higher your combat skill, the easier will it be to win.\n\nFull rules of item usage and combat can be viewed here:",
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily
            });
            var equipmentRulesButton = new ButtonWithPadding
            {
                Text = "EQUIPMENT — HOW TO USE IT"
            };
            // The page is built in two phases around this await: the labels above are already on
            // screen, while the buttons below appear only after the fetch returns. If the fetch
            // gives null, the equipment page opens empty.
            HtmlNode equipmentTextNode = await GetMainText("equipmnt.htm");
            StackLayout equipmentRulesLayout = new StackLayout();
            if (equipmentTextNode != null)
            {
                // A separate layout is passed, so CreateEquipmentUsageLayout adds no items "NEXT"
                // button and leaves _itemsNextButton untouched.
                CreateEquipmentUsageLayout(equipmentTextNode, equipmentRulesLayout);
            }
                equipmentRulesButton.Clicked += async (sender, args) =>
                {
                    await Navigation.PushAsync(new EmptyScrollPage(equipmentRulesLayout, "Equipment"));
                };
            _mainLayout.Children.Add(equipmentRulesButton);
            var combatRulesButton = new ButtonWithPadding
            {
                Text = "RULES FOR COMBAT"
            };
                combatRulesButton.Clicked += async (sender, args) =>
                {
                    await Navigation.PushAsync(new CombatRulesPage());
                };
            _mainLayout.Children.Add(combatRulesButton);
            var toStartButton = new ButtonWithPadding
            {
                Text = "NEXT",
                BackgroundColor = Color.Green
            };
                toStartButton.Clicked += (sender, e) =>
                {
                    CreateStartGameLayout();
                };
            _mainLayout.Children.Add(toStartButton);
            #endregion
        }

        #region Story
        /// <summary>
        /// Renders the story from tssf.htm. It drops the first sup element, uses the first h2 as
        /// the title (ElementAt throws if there is none) and adds one label per paragraph. If the
        /// document cannot be loaded it returns and adds nothing, not even the "NEXT" button.
        /// </summary>
        private async void CreateStoryLayout(StackLayout layout)
        {
            HtmlNode mainTextNode = await GetMainText("tssf.htm");
            if (mainTextNode == null)
            {
                return;
            }

            // Only the first sup element is removed; any later ones stay in the paragraph text.
            var sup = mainTextNode.Descendants("sup").ToList();
            if (sup.Count != 0)
                sup.ElementAt(0).Remove();

            string title = WebUtility.HtmlDecode(mainTextNode.Descendants("h2").ElementAt(0).InnerText).Trim();
            layout.Children.Add(new Label
            {
                Text = title,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            foreach (var x in mainTextNode.Descendants("p"))
            {
                var paragraph = new Label
                {
                    Text = WebUtility.HtmlDecode(x.InnerText).Trim(),
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily
                };
                layout.Children.Add(paragraph);
            }

            // The "NEXT" button is added only when drawing into the live wizard layout. A separate
            // layout, such as the quick path's story page, gets none, and neither does a layout
            // that ClearView replaced while the fetch was awaited.
            if (Equals(_mainLayout, layout))
            {
                var nextButton = new ButtonWithPadding
                {
                    Text = "NEXT",
                    BackgroundColor = Color.Green
                };
                // Returning characters keep their stats, so their story leads straight to
                // disciplines.
                if (_isNewCharacter)
                {
                    nextButton.Clicked += (sender, e) =>
                    {
                        CreateStatsLayout();
                    };
                }
                else
                {
                    nextButton.Clicked += (sender, e) =>
                    {
                        CreateDisciplinesLayout();
                    };
                }
                layout.Children.Add(nextButton);
            }
        }
        #endregion

        #region Kai Level
        /// <summary>
        /// Shows levels.htm with its first h3 as the title, its paragraphs and a numbered list of
        /// KaiMasteryLevels. The list casts each index to the enum, which assumes the values run 0
        /// to n−1 in order; index 0 appears as "1. " followed by its string value.
        /// </summary>
        private async void CreateKaiLevelLayout()
        {
            ClearView();
            HtmlNode mainTextNode = await GetMainText("levels.htm");
            if (mainTextNode == null)
            {
                return;
            }
            string title = WebUtility.HtmlDecode(mainTextNode.Descendants("h3").ElementAt(0).InnerText).Trim();
            _mainLayout.Children.Add(new Label
            {
                Text = title,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            foreach (var x in mainTextNode.Descendants("p"))
            {
                var paragraph = new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text = WebUtility.HtmlDecode(x.InnerText).Trim()
                };
                _mainLayout.Children.Add(paragraph);
            }
            for (int i = 0; i < Enum.GetNames(typeof(KaiMasteryLevels)).Length; i++)
            {
                var kaiLevel = new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text = $"{i + 1}. {((KaiMasteryLevels)i).StringValueOf()}"
                };
                _mainLayout.Children.Add(kaiLevel);
            }
            var nextButton = new ButtonWithPadding
            {
                Text = "NEXT",
                BackgroundColor = Color.Green
            };
                nextButton.Clicked += (sender, e) =>
                {
                    CreateImprovedDisciplinesLayout();
                };
            _mainLayout.Children.Add(nextButton);
        }
        #endregion

        #region Improved Disciplines
        /// <summary>
        /// Walks every node of imprvdsc.htm in document order and styles it by tag: h3 as a title,
        /// p and dd as body text, h4 and dt as bold headings of two sizes. Any other tag adds
        /// nothing. "NEXT" leads to the start screen.
        /// </summary>
        private async void CreateImprovedDisciplinesLayout()
        {
            ClearView();
            HtmlNode mainTextNode = await GetMainText("imprvdsc.htm");
            if (mainTextNode == null)
            {
                return;
            }
            foreach (var x in mainTextNode.Descendants())
            {
                string text = WebUtility.HtmlDecode(x.InnerText).Trim();
                switch (x.OriginalName)
                {
                    case "h3":
                        _mainLayout.Children.Add(new Label
                        {
                            Text = text,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            FontSize = 35,
                            FontAttributes = FontAttributes.Bold
                        });
                        break;
                    case "p":
                    case "dd":
                        _mainLayout.Children.Add(new Label
                        {
                            FontSize = App.SectionFontSize,
                            FontFamily = App.FontFamily,
                            Text = text
                        });
                        break;
                    case "h4":
                        _mainLayout.Children.Add(new Label
                        {
                            Text = text, 
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 27
                        });
                        break;
                    case "dt":
                        _mainLayout.Children.Add(new Label
                        {
                            Text = text,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 20
                        });
                        break;
                }
            }

            var nextButton = new ButtonWithPadding
            {
                Text = "NEXT",
                BackgroundColor = Color.Green
            };
                nextButton.Clicked += (sender, e) =>
                {
                    CreateStartGameLayout();
                };
            _mainLayout.Children.Add(nextButton);
        }
        #endregion

        #region Start game
        /// <summary>
        /// The final step for both the quick and the custom paths. It shows kaiwisdm.htm with its
        /// first h2 as the title, a settings section and the button that starts the game.
        /// </summary>
        private async void CreateStartGameLayout()
        {
            ClearView();

            HtmlNode mainTextNode = await GetMainText("kaiwisdm.htm");
            if (mainTextNode == null)
            {
                return;
            }
            string title = WebUtility.HtmlDecode(mainTextNode.Descendants("h2").ElementAt(0).InnerText).Trim();
            _mainLayout.Children.Add(new Label
            {
                Text = title,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            foreach (var x in mainTextNode.Descendants("p"))
            {
                var paragraph = new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text = WebUtility.HtmlDecode(x.InnerText).Trim()
                };
                _mainLayout.Children.Add(paragraph);
            }

            _mainLayout.Children.Add(new Label
            {
                Text = "Game Settings",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });

            _mainLayout.Children.Add(new Label
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = "You can adjust random number selection, curing usage, and section text size/font according to your personal preference. These settings can be changed anytime during your adventure."
            });

            var viewSettingsButton = new ButtonWithPadding
            {
                Text = "VIEW SETTINGS",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("FF6A00")
            };
                viewSettingsButton.Clicked += (o, s) =>
                {
                    // Pushes through the application's main page and not this page's Navigation
                    // property, and the push is not awaited.
                    Application.Current.MainPage.Navigation.PushAsync(new SettingsPage());
                };
            _mainLayout.Children.Add(viewSettingsButton);

            _startGameButton = new ButtonWithPadding
            {
                Text = "GO TO SECTION 1",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Green
            };
                _startGameButton.Clicked += StartGameButton_Clicked;
            _mainLayout.Children.Add(_startGameButton);
        }

        /// <summary>
        /// The order matters. The section is set to 1 before LoadCharacter, and
        /// EnduranceBaseCurrent is read after LoadCharacter so the value it leaves is used. Cured
        /// points and Deliverance are then reset, the character is saved, and checkpoint 1 is
        /// created from the saved state.
        /// </summary>
        private void StartGameButton_Clicked(object sender, EventArgs e)
        {
            _character.CurrentSection = 1;
            _character.LoadCharacter();
            _character.EnduranceCurrent = _character.EnduranceBaseCurrent;
            _character.CuredPoints = 0;
            _character.DeliveranceUsed = false;
            DataManager.UpdateCharacterWithChildren(_character);
            ProfileManager.CreateCheckpoint(_character, 1);
            var gamePage = new NavigationPage(new SectionPage(1)) { BarTextColor = Color.White };
            // Replacing MainPage drops this page along with its navigation stack, so back cannot
            // return to character creation.
            Application.Current.MainPage = gamePage;
        }
        #endregion

        #region Equipment
        /// <summary>
        /// Builds the equipment step from equipmnt.htm. It adds the title, the modify and currency
        /// controls for returning characters, the text with an item button beside each list entry
        /// up to the first h4, the gold button, the Kai weapon section, and then the usage rules
        /// with the gated "NEXT" button.
        /// </summary>
        private async void CreateItemsLayout()
        {
            ClearView();

            HtmlNode mainTextNode = await GetMainText("equipmnt.htm");
            if (mainTextNode == null)
            {
                return;
            }

            string title = WebUtility.HtmlDecode(mainTextNode.Descendants("h3").ElementAt(0).InnerText).Trim();
            _mainLayout.Children.Add(new Label
            {
                Text = title,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });

            if (!_isNewCharacter)
            {
                var modifyEquipmentButton = new ButtonWithPadding
                {
                    Text = "MODIFY CURRENT EQUIPMENT",
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                modifyEquipmentButton.Clicked += ModifyEquipmentButton_Clicked;
                _mainLayout.Children.Add(modifyEquipmentButton);

                // Book 9 adds a GoldCrowns to Rens exchange button with rate 0.1; the rate goes
                // unchanged to CurrencyExchangePage.
                if (_character.CurrentBook == 9)
                {
                    var exchangeButton = new CurrencyExchangeButton(CurrencyTypes.GoldCrowns, CurrencyTypes.Rens, 0.1);
                    exchangeButton.Clicked += async (sender, args) =>
                    {
                        var button = sender as CurrencyExchangeButton;
                        // The button stays disabled until PushModalAsync completes, which blocks a
                        // second tap from opening another exchange page.
                        button.IsEnabled = false;
                        await Navigation.PushModalAsync(new CurrencyExchangePage(button.Currency, button.ExchangeCurrency, button.ExchangeRate, false));
                        button.IsEnabled = true;
                    };
                    _mainLayout.Children.Add(exchangeButton);
                }
            }

            var rollGoldButton = new ButtonWithPadding
            {
                Text = "ROLL GOLD",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("FF6A00")
            };
                rollGoldButton.Clicked += RollGold_Clicked;

            // The buttons are created before the HTML walk so that the walk can take them by
            // index; their order has to match the order of the list entries.
            foreach (var item in EquipmentHelper.GetStartingEquipment(_character.CurrentBook))
            {
                var button = new ItemButton(item)
                {
                    Text = "Select " + item.Name,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Green
                };
                    button.Clicked += ItemButton_Clicked;
                _itemButtons.Add(button);
            }

            int itemCounter = 0;
            foreach (var x in mainTextNode.Descendants())
            {
                string text = WebUtility.HtmlDecode(x.InnerText).Trim();
                if (x.OriginalName == "p")
                {
                    var paragraph = new Label
                    {
                        FontSize = App.SectionFontSize,
                        FontFamily = App.FontFamily,
                        Text = text
                    };
                    _mainLayout.Children.Add(paragraph);
                }
                else if (x.OriginalName == "h4")
                {
                    _mainLayout.Children.Add(new Label
                    {
                        Text = text, FontAttributes = FontAttributes.Bold,
                        FontSize = 27
                    });
                    // The walk stops at the first h4; the "How to use it" part after it is drawn
                    // separately by CreateEquipmentUsageLayout.
                    break;
                }
                else if (x.OriginalName == "li")
                {
                    var itemLabel = new Label
                    {
                        Text = text.Trim(),
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20
                    };
                    _mainLayout.Children.Add(itemLabel);
                    _mainLayout.Children.Add(_itemButtons.ElementAt(itemCounter));
                    itemCounter++;
                    // An entry whose text contains "Meal" takes two consecutive buttons. With
                    // entries A, a Meal entry and B, button 0 goes to A, buttons 1 and 2 to the
                    // Meal entry, and button 3 to B.
                    if (text.Contains("Meal"))
                    {
                        _mainLayout.Children.Add(_itemButtons.ElementAt(itemCounter));
                        itemCounter++;
                    }
                }
                else if(x.Name == "img")
                {
                    if (x.Attributes["alt"] != null)
                    {
                        // Only images whose alt text is exactly "[illustration]" or "illustration"
                        // are shown; other images are skipped.
                        if (x.Attributes["alt"].Value == "[illustration]" ||
                            x.Attributes["alt"].Value == "illustration")
                        {
                            _mainLayout.Children.Add(IllustrationsHelper.GetIllustrationImage(x, _character));
                        }
                    }
                }
            }
            // The index counts the controls already placed at the top. A new character has title,
            // then the first paragraph, so gold lands at 2. A returning character also has the
            // modify button, so gold lands at 3: after the exchange button in book 9, otherwise
            // after the first paragraph.
            _mainLayout.Children.Insert(_isNewCharacter ? 2 : 3, rollGoldButton);
            if (_isNewCharacter)
            {
                _mainLayout.Children.Add(new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text =
                        "Upon reaching the ultimate rank of Kai Supreme Master, Lone Wolf received as a reward from the God Kai many new skills and abilities. One of these skills was Kai Weaponcraft. Using his newfound mastery, Lone Wolf forged ten weapons of magical power in the armoury furnaces of the Kai Monastery. These magical weapons are reserved for the élite of the New Order Kai who attain the rank of Grand Master. In recognition of your rank and achievement, you may choose your own Kai Weapon. When using this Kai Weapon in normal combat you may add +5 points to your COMBAT SKILL. Each Kai Weapon has a unique property. When you use your Kai Weapon in combat against the type of enemy that matches its unique property, or use it at the optimum time or location, then you may add the higher bonus to your COMBAT SKILL."
                });

                var selectKaiWeaponButton = new ButtonWithPadding
                {
                    Text = "CHOOSE KAI WEAPON",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("FF6A00")
                };
                    selectKaiWeaponButton.Clicked += KaiWeaponButton_Clicked;
                _mainLayout.Children.Add(selectKaiWeaponButton);
            }
            else
            {
                _mainLayout.Children.Add(new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text = "You have already chosen a Kai Weapon in a previous adventure."
                });
                // A returning character only has to roll gold before the items "NEXT" button
                // enables.
                _kaiWeaponDone = true;
            }

            // This call draws into _mainLayout, so it creates _itemsNextButton. It runs in the
            // same pass that adds the gold and Kai weapon buttons, so their handlers find the
            // field set.
            CreateEquipmentUsageLayout(mainTextNode, _mainLayout);
        }

        /// <summary>
        /// Adds a heading and then the dt/dd pairs of the first dl element as term and text labels
        /// (ElementAt throws if there is no dl). Only when the target is _mainLayout does it also
        /// add the disabled "NEXT" button that leads to the Kai level step.
        /// </summary>
        private void CreateEquipmentUsageLayout(HtmlNode mainText, StackLayout layout)
        {
            layout.Children.Add(new Label
            {
                Text = "Equipment — How to use it",
                FontAttributes = FontAttributes.Bold,
                FontSize = 27
            });
            foreach (var x in mainText.Descendants("dl").ElementAt(0).Descendants())
            {
                string text = WebUtility.HtmlDecode(x.InnerText).Trim();
                if (x.OriginalName == "dd")
                {
                    var paragraph = new Label
                    {
                        FontSize = App.SectionFontSize,
                        FontFamily = App.FontFamily,
                        Text = text
                    };
                    layout.Children.Add(paragraph);
                }
                else if (x.OriginalName == "dt")
                {
                    layout.Children.Add(new Label
                    {
                        Text = text,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20
                    });
                }
            }

            if (Equals(_mainLayout, layout))
            {
                // Created disabled with the dark background; CheckItemsState turns it green and
                // enables it once gold and the Kai weapon are both done.
                _itemsNextButton = new ButtonWithPadding
                {
                    Text = "NEXT",
                    IsEnabled = false,
                    BackgroundColor = Color.FromHex("212121")
                };
                    _itemsNextButton.Clicked += (sender, e) =>
                    {
                        CreateKaiLevelLayout();
                    };
                layout.Children.Add(_itemsNextButton);
            }
        }

        /// <summary>
        /// The button is disabled until the modal push completes, so repeated taps cannot stack
        /// several ItemsPage instances.
        /// </summary>
        private async void ModifyEquipmentButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            await Navigation.PushModalAsync(new ItemsPage(false));
            button.IsEnabled = true;
        }

        /// <summary>
        /// Toggles one starting item. The button is disabled while the handler runs, including
        /// across the alert awaits, and enabled again on every exit path. Chosen items do not gate
        /// "NEXT"; only the gold roll and the Kai weapon do.
        /// </summary>
        private async void ItemButton_Clicked(object sender, EventArgs e)
        {
            ItemButton button = sender as ItemButton;
            button.IsEnabled = false;
            Item item = button.Item;
            if (button.IsChosen)
            {
                // Deselecting removes the item, lowers the count and re-enables every unchosen
                // button, which undoes the lock applied at 5.
                _character.RemoveItem(item);
                _itemCounter--;
                button.BackgroundColor = Color.Green;
                button.Text = button.Text.Replace("Deselect", "Select");
                button.IsChosen = false;
                foreach (var b in _itemButtons)
                {
                    if (!b.IsChosen)
                    {
                        b.IsEnabled = true;
                        b.BackgroundColor = Color.Green;
                    }
                }
            }
            else
            {
                // A false return from AddItem is reported by storage type. Backpack shows the
                // character's capacity, Special shows a fixed 12, and every other storage type
                // falls through to the weapons message. Each case leaves the button unchosen.
                bool added = _character.AddItem(item);
                if (!added && item.StorageType == StorageType.Backpack)
                {
                    await DisplayAlert("Not enough space", $"You are carrying the maximum number of backpack items ({_character.BackpackCapacity})", "OK");
                    button.IsEnabled = true;
                    return;
                }
                if (!added && item.StorageType == StorageType.Special)
                {
                    await DisplayAlert("Not enough space", "You are carrying the maximum number of special items (12)", "OK");
                    button.IsEnabled = true;
                    return;
                }
                if (!added)
                {
                    await DisplayAlert("Not enough space", "You are carrying the maximum number of weapons (2)", "OK");
                    button.IsEnabled = true;
                    return;
                }
                // A "Quiver" brings 6 arrows, matching the quick loadout.
                if (item.Name == "Quiver")
                {
                    _character.Arrows += 6;
                }
                _itemCounter++;
                button.BackgroundColor = Color.FromHex("4b738e");
                button.Text = button.Text.Replace("Select", "Deselect");
                button.IsChosen = true;
                // At exactly 5 chosen items every unchosen button is disabled and darkened, so
                // this path cannot push the count past 5.
                if (_itemCounter == 5)
                {
                    foreach (var b in _itemButtons)
                    {
                        if (!b.IsChosen)
                        {
                            b.IsEnabled = false;
                            b.BackgroundColor = Color.FromHex("212121");
                        }
                    }
                }
            }
            button.IsEnabled = true;
        }

        /// <summary>
        /// Shows the Kai weapons as "Name WeaponType (Description)" and maps the picked entry back
        /// by its first space-separated word, so each weapon's Name must be one word and distinct.
        /// A first pick adds and equips the weapon; a later pick first removes the earlier one.
        /// </summary>
        private async void KaiWeaponButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            var kaiWeapons = EquipmentHelper.GetKaiWeapons();
            string pickedItem = await DisplayActionSheet("Choose Kai Weapon", "Cancel", null,
                kaiWeapons.Select(it => $"{it.Name} {it.WeaponType} ({it.Description})").ToArray());
            // The action sheet returns the cancel text when Cancel is tapped and null when it is
            // dismissed; both leave everything unchanged.
            if (pickedItem == "Cancel" || pickedItem == null)
            {
                button.IsEnabled = true;
                return;
            }
            // The button's own text records whether a weapon was already picked (it is set just
            // below); in that case the first item with a non-null KaiWeaponType is removed before
            // the new one is added.
            if (button.Text.Contains("Choose a different one"))
            {
                _character.RemoveItem(_character.Items.First(it => it.KaiWeaponType != null));
            }
            Item selected = kaiWeapons.First(it => it.Name == pickedItem.Split(' ')[0]);
            _character.AddItem(selected);
            _character.EquipWeapon(selected);
            button.Text = selected.Name + " - Choose a different one?";
            button.BackgroundColor = Color.FromHex("4b738e");
            _kaiWeaponDone = true;
            CheckItemsState();
            button.IsEnabled = true;
        }

        /// <summary>
        /// One roll only: the button stays disabled and shows the sum. A roll of 7 adds 27 Gold
        /// Crowns and reads "7 + 20 = 27". The flag is set before CheckItemsState runs.
        /// </summary>
        private async void RollGold_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            button.BackgroundColor = Color.FromHex("212121");
            int roll = await RandomNumberHelper.GetRandomNumber();
            int gold = roll + 20;
            _character.ChangeCoinsAmmount(gold, CurrencyTypes.GoldCrowns);
            button.Text = $"{roll} + 20 = {gold}";
            _goldDone = true;
            CheckItemsState();
        }
        #endregion

        #region Disciplines
        /// <summary>
        /// Builds one button for every Disciplines value. Disciplines the character already has are
        /// marked chosen and permanently disabled. The HTML is then walked, with the next button
        /// placed after each h5 heading, and "NEXT" is created disabled.
        /// </summary>
        private async void CreateDisciplinesLayout()
        {
            ClearView();
            HtmlNode mainTextNode = await GetMainText("discplnz.htm");
            if (mainTextNode == null)
            {
                return;
            }

            _mainLayout.Children.Add(new Label
            {
                Text = "DISCIPLINES",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });
            foreach (Disciplines discipline in Enum.GetValues(typeof(Disciplines)).Cast<Disciplines>())
            {
                var button = new PickDisciplineButton(discipline)
                {
                    Text = "Select " + discipline.StringValueOf(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Green
                };
                    button.Clicked += PickDiscipline_Clicked;
                // A pre-owned discipline counts as chosen, so the re-enable loops skip it and it
                // stays locked for the whole step.
                if (_character.HasActiveDiscipline(discipline))
                {
                    button.IsEnabled = false;
                    button.IsChosen = true;
                    button.BackgroundColor = Color.FromHex("212121");
                    button.Text = "You already have this discipline";
                }
                _disciplineButtons.Add(button);
            }

            int disciplineCount = 0;
            foreach (var x in mainTextNode.Descendants())
            {
                // The first sup element under each visited node is removed before that node's text
                // is read.
                var sup = x.Descendants("sup").ToList();
                if (sup.Count != 0)
                    sup.ElementAt(0).Remove();

                string text = WebUtility.HtmlDecode(x.InnerText).Trim();
                if (x.OriginalName == "p" || x.OriginalName == "dd")
                {
                    var paragraph = new Label
                    {
                        FontSize = App.SectionFontSize,
                        FontFamily = App.FontFamily,
                        Text = text
                    };
                    _mainLayout.Children.Add(paragraph);
                }
                else if (x.OriginalName == "h4")
                {
                    _mainLayout.Children.Add(new Label
                    {
                        Text = text,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 27
                    });
                }
                else if (x.OriginalName == "dt")
                {
                    _mainLayout.Children.Add(new Label
                    {
                        Text = text,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20
                    });
                }
                else if (x.OriginalName == "h5")
                {
                    _mainLayout.Children.Add(new Label
                    {
                        Text = text,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20
                    });
                    _mainLayout.Children.Add(_disciplineButtons.ElementAt(disciplineCount));
                    disciplineCount++;
                }
                else if (x.Name == "img")
                {
                    if (x.Attributes["alt"] != null)
                    {
                        if (x.Attributes["alt"].Value == "[illustration]" ||
                            x.Attributes["alt"].Value == "illustration")
                        {
                            _mainLayout.Children.Add(IllustrationsHelper.GetIllustrationImage(x, _character));
                        }
                    }
                }
            }
            _disciplinesNextButton = new ButtonWithPadding
            {
                Text = "NEXT",
                IsEnabled = false,
                BackgroundColor = Color.FromHex("212121")
            };
                _disciplinesNextButton.Clicked += (sender, e) =>
                {
                    CreateItemsLayout();
                };
            _mainLayout.Children.Add(_disciplinesNextButton);

            // A returning character who already has Grand Weaponmastery is asked right away for
            // one more weapon type.
            if (_character.HasActiveDiscipline(Disciplines.GrandWeaponmastery))
            {
                PickWeapon();
            }
        }

        /// <summary>
        /// Toggles one discipline. Every deselect disables "NEXT"; each select checks the count
        /// against CompletedBooksCount + 5 and, once it is reached, enables "NEXT" and locks every
        /// unchosen button.
        /// </summary>
        private void PickDiscipline_Clicked(object sender, EventArgs e)
        {
            var button = sender as PickDisciplineButton;
            button.IsEnabled = false;

            if (button.IsChosen)
            {
                // Deselecting Grand Weaponmastery clears the whole MasteredWeapons list, including
                // weapons from earlier books.
                if (button.Discipline == Disciplines.GrandWeaponmastery)
                {
                    _character.MasteredWeapons.Clear();
                }
                _character.Disciplines.Remove(button.Discipline);
                button.BackgroundColor = Color.Green;
                button.Text = button.Text.Replace("Deselect", "Select");
                button.IsChosen = false;
                _disciplinesNextButton.IsEnabled = false;
                _disciplinesNextButton.BackgroundColor = Color.FromHex("212121");
                foreach (var b in _disciplineButtons)
                {
                    if (!b.IsChosen)
                    {
                        b.IsEnabled = true;
                        b.BackgroundColor = Color.Green;
                    }
                }
            }
            else
            {
                if (button.Discipline == Disciplines.GrandWeaponmastery)
                {
                    // PickWeapon is not awaited, so the discipline is added and the buttons update
                    // while the weapon sheet is still open.
                    PickWeapon();
                }
                _character.Disciplines.Add(button.Discipline);
                button.Text = button.Text.Replace("Select", "Deselect");
                button.BackgroundColor = Color.FromHex("4b738e");
                button.IsChosen = true;

                // Pre-owned disciplines are already in the list, so they count. With 0 completed
                // books, 5 picks are needed. With 1 completed book and 5 disciplines already held,
                // the target is 6, so a single new pick enables "NEXT".
                if (_character.Disciplines.Count >= _character.CompletedBooksCount + 5)
                {
                    _disciplinesNextButton.IsEnabled = true;
                    _disciplinesNextButton.BackgroundColor = Color.Green;
                    foreach (var b in _disciplineButtons)
                    {
                        if (!b.IsChosen)
                        {
                            b.IsEnabled = false;
                            b.BackgroundColor = Color.FromHex("212121");
                        }
                    }
                }
            }
            button.IsEnabled = true;
        }

        /// <summary>
        /// Offers only the weapon types not yet in MasteredWeapons and converts the picked display
        /// string back with EnumValueOf. Cancel or dismissal adds nothing.
        /// </summary>
        private async void PickWeapon()
        {
            var possibleWeaponTypes = System.Linq.Enumerable.ToList<WeaponType>(Enum.GetValues(typeof(WeaponType)).Cast<WeaponType>().ToList().Except(_character.MasteredWeapons));
            string pickedWeaponType = await DisplayActionSheet("Pick a weaponmastery", "Cancel", null, possibleWeaponTypes.StringValuesOfWeaponTypes().ToArray());
            if (pickedWeaponType == "Cancel" || pickedWeaponType == null)
            {
                return;
            }
            _character.MasteredWeapons.Add((WeaponType)pickedWeaponType.EnumValueOf(typeof(WeaponType)));
        }
        #endregion

        #region Stats
        /// <summary>
        /// Builds the stats step from gamerulz.htm. Paragraphs 0 and 5 are skipped, the combat
        /// skill button follows paragraph 2 and the endurance button follows paragraph 3, and a
        /// disabled "NEXT" button closes the step.
        /// </summary>
        private async void CreateStatsLayout()
        {
            ClearView();
            HtmlNode mainTextNode = await GetMainText("gamerulz.htm");
            if (mainTextNode == null)
            {
                return;
            }

            string title = WebUtility.HtmlDecode(mainTextNode.Descendants("h2").ElementAt(0).InnerText).Trim();
            _mainLayout.Children.Add(new Label
            {
                Text = title,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });

            var rollCSButton = new ButtonWithPadding
            {
                Text = "ROLL COMBAT SKILL",
                BackgroundColor = Color.FromHex("FF6A00")
            };
                rollCSButton.Clicked += RollCombatSkill_Clicked;

            var rollStaminaButton = new ButtonWithPadding
            {
                Text = "ROLL ENDURANCE",
                BackgroundColor = Color.FromHex("FF6A00")
            };
                rollStaminaButton.Clicked += RollEndurance_Clicked;
            int paragraphCount = 0;
            foreach (var x in mainTextNode.Descendants("p"))
            {
                // Skipping a paragraph does not move the buttons: paragraphCount still advances,
                // so for paragraphs 0 to 5 the screen shows 1, 2, the combat skill button, 3, the
                // endurance button, 4.
                switch (paragraphCount)
                {
                    case 0:
                    case 5:
                        break;

                    default:
                        _mainLayout.Children.Add(new Label
                        {
                            FontSize = App.SectionFontSize,
                            FontFamily = App.FontFamily,
                            Text = WebUtility.HtmlDecode(x.InnerText).Trim()
                        });
                        break;
                }
                // The button is added after the paragraph's own label, so each roll button sits
                // below the text that explains it.
                if (paragraphCount == 2)
                {
                    _mainLayout.Children.Add(rollCSButton);
                }
                if (paragraphCount == 3)
                {
                    _mainLayout.Children.Add(rollStaminaButton);
                }
                paragraphCount++;
            }
            _statsNextButton = new ButtonWithPadding
            {
                Text = "NEXT",
                IsEnabled = false,
                BackgroundColor = Color.FromHex("212121")
            };
                _statsNextButton.Clicked += (sender, e) =>
                {
                    CreateDisciplinesLayout();
                };
            _mainLayout.Children.Add(_statsNextButton);
        }

        /// <summary>
        /// One roll only. The button stays disabled and shows the sum; a roll of 4 sets base and
        /// current endurance to 34 and reads "4 + 30 = 34". "NEXT" is enabled only if combat skill
        /// is already non-zero, so whichever roll comes second unlocks it.
        /// </summary>
        private async void RollEndurance_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            button.BackgroundColor = Color.FromHex("212121");
            int roll = await RandomNumberHelper.GetRandomNumber();
            int endurance = roll + 30;
            _character.EnduranceBase = endurance;
            _character.EnduranceCurrent = endurance;
            button.Text = $"{roll} + 30 = {endurance}";
            if (_character.CombatSkillBase != 0)
            {
                _statsNextButton.IsEnabled = true;
                _statsNextButton.BackgroundColor = Color.Green;
            }
        }

        /// <summary>
        /// Works like the endurance roll with an offset of 25: a roll of 4 gives 29 and "4 + 25 =
        /// 29". It enables "NEXT" only if EnduranceBase is already non-zero.
        /// </summary>
        private async void RollCombatSkill_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            button.BackgroundColor = Color.FromHex("212121");
            int roll = await RandomNumberHelper.GetRandomNumber();
            int combatSkill = roll + 25;
            _character.CombatSkillBase = combatSkill;
            button.Text = $"{roll} + 25 = {combatSkill}";
            if (_character.EnduranceBase != 0)
            {
                _statsNextButton.IsEnabled = true;
                _statsNextButton.BackgroundColor = Color.Green;
            }
        }
        #endregion
        /// <summary>
        /// Loads the named HTML file for the character's current book and returns the first div
        /// whose class attribute contains "maintext". A null document gives null, which each caller
        /// treats as "draw nothing"; a document with no such div makes First throw.
        /// </summary>
        private async Task<HtmlNode> GetMainText(string fileName)
        {
            var document = await ProfileManager.GetHtmlDocument(_character.CurrentBook, fileName);
            return document?.DocumentNode.DescendantsAndSelf().First(x => x.Name == "div" &&
                x.Attributes["class"] != null && x.Attributes["class"].Value.Contains("maintext"));
        }

        /// <summary>
        /// Swaps in a new layout so each step starts empty, then scrolls to the top. The new layout
        /// does not copy the constructor's spacing of 15.
        /// </summary>
        private async void ClearView()
        {
            // The layout is replaced before the await, since the method is async void and callers
            // add to the new layout right after calling it.
            _mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _mainScrollView.Content = _mainLayout;
            await _mainScrollView.ScrollToAsync(0, 0, false);
        }

        /// <summary>
        /// Called after the gold roll and after each Kai weapon pick; it enables the items "NEXT"
        /// button only when both flags are set.
        /// </summary>
        private void CheckItemsState()
        {
            _itemsNextButton.IsEnabled = _goldDone && _kaiWeaponDone;
            if (_itemsNextButton.IsEnabled)
            {
                _itemsNextButton.BackgroundColor = Color.Green;
            }

        }

        /// <summary>
        /// Returning true stops the default back navigation; the confirmation runs asynchronously
        /// after this method has already returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ConfirmCancellation();
            return true;
        }

        /// <summary>
        /// Choosing Yes replaces the main page with profile selection. Changes already made to the
        /// character during creation are not reverted here.
        /// </summary>
        private async void ConfirmCancellation()
        {
            bool cancel = await UserInterfaceHelper.DisplayAlert("Cancel", "Are you sure you want to cancel character creation? Your current choices will be lost!", "Yes", "No");
            if (cancel)
            {
                var menuPage = new NavigationPage(new ProfileSelectionPage()) { BarTextColor = Color.White };
                Application.Current.MainPage = menuPage;
            }
        }
    }
}
