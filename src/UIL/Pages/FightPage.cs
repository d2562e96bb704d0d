/*
 * Runs one combat as a modal page: the constructor builds the layout, then applies book- and
 * section-specific rules, Kai weapon and Kirusami bonuses and the starting Kai-surge/Mindblast
 * state, mostly as named CS modifiers on the shared App.CurrentCharacter. Each press of Execute
 * round asks Fight for one round, adds extra ENDURANCE effects, shows a result row and then either
 * ends the fight or expires timed effects. Switch, item, weapon, Deliverance and Kai-blast
 * handlers change the same character and fight between rounds, and ReBindValues refreshes the
 * status texts after each change. EndFight removes the fight-scoped modifiers, records the fight,
 * completes the caller's TaskCompletionSource and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using HtmlAgilityPack;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Helpers;
using LoneWolf.Helpers.Alerts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoneWolf.Droid.UIL.Pages
{
    /// <summary>
    /// The character is shared with the rest of the app, so every modifier added here stays on it
    /// until removed. That is why EndFight, and the apply methods when passed false, remove
    /// modifiers under exactly the names used to add them.
    /// </summary>
    public class FightPage : ContentPage
    {
        #region fields

        /// <summary>
        /// Disabled while a round is processed and enabled again only when the fight goes on, so
        /// rounds never overlap and no further round can start after the fight ends.
        /// </summary>
        private ButtonWithPadding _executeRoundButton;

        /// <summary>
        /// Taken from App.CurrentCharacter in Init; all CS and ENDURANCE changes on this page are
        /// written to this shared object.
        /// </summary>
        private Character _character;

        /// <summary>
        /// Also the page's BindingContext; it holds the enemy stats, the round counter and the
        /// damage multipliers that the section rules change.
        /// </summary>
        private Fight _fight;

        private StackLayout _mainLayout;

        private Switch _mindblastSwitch;
        private Switch _kaiSurgeSwitch;

        private StackLayout _mindblastLayout;
        private StackLayout _kaiSurgeLayout;

        private Label _combatRatioLabel;

        private ButtonWithPadding _combatSkillButton;

        private ButtonWithPadding _characterEnduranceButton;

        private ButtonWithPadding _enemyEnduranceButton;

        /// <summary>
        /// The enemy ENDURANCE passed in, used only as the denominator of the enemy status text. It
        /// is not raised when book 9 section 100 adds 5 END, so that text can read "25/20".
        /// </summary>
        private int _enemyBaseEndurance;

        /// <summary>
        /// An immediate change is added in Init and removed once Rounds equals _changeLength. A
        /// delayed change is added once Rounds equals _delayedChangeAfter and then lasts
        /// _delayedChangeLength rounds. Only the first constructor sets the delayed values; the
        /// second leaves them at 0.
        /// </summary>
        private int _changeCs, _changeLength, _delayedChangeCs, _delayedChangeLength, _delayedChangeAfter;

        /// <summary>
        /// Copied into Fight.Immunity in Init; _immunityLength decides after which round that
        /// immunity is cleared.
        /// </summary>
        private bool _immunity;

        /// <summary>
        /// Both counts are compared for equality with Fight.Rounds after each round.
        /// _enemyImmunityLength is set only by section rules that also set EnemyDamageMultiplier to
        /// 0, and a match puts the multiplier back to 1.
        /// </summary>
        private int _immunityLength, _enemyImmunityLength = 0;

        private int _sectionNumber;

        /// <summary>
        /// Completed with true in EndFight, so whoever opened the page and awaits this task
        /// continues after the fight.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        /// <summary>
        /// Set by the Evade button before it runs one more round; ExecuteRoundButtonClicked then
        /// ends the fight as evaded.
        /// </summary>
        private bool _evaded = false;
        /// <summary>
        /// The round after which the Evade button becomes usable. 0 means no evasion, and Power
        /// Strike may take the button slot instead.
        /// </summary>
        private int _evasionLength;

        private ButtonWithPadding _evadeFightButton;

        private ButtonWithPadding _powerStrikeButton;

        private ButtonWithPadding _kaiBlastButton;
        private ButtonWithPadding _deliveranceButton;
        private ButtonWithPadding _changeWeaponButton;
        private ButtonWithPadding _useItemsButton;

        /// <summary>
        /// Name of the consumed +2 CS item, which is also the name of the modifier it added, so
        /// EndFight can remove that modifier.
        /// </summary>
        private string _usedItemName;

        /// <summary>
        /// These flags decide the enabled state whenever the Kai-surge and Mindblast controls are
        /// switched back on. Section rules may set _mindblastImmune before SetKaiSurgeStateInitial
        /// reads it.
        /// </summary>
        private bool _mindblastImmune;
        private bool _kaiSurgeImmune;

        /// <summary>
        /// Set by Kai-blast and cleared at the end of SetKaiSurgeStateAfterRound. While set,
        /// Deliverance does not re-enable the switches that Kai-blast turned off for the round.
        /// </summary>
        private bool _kaiBlastUsed;

        /// <summary>
        /// Allows only one CS-raising item per fight; GetItemsUsableBeforeFight leaves such items
        /// out once this is set.
        /// </summary>
        private bool _csEnhancingItemUsed;

        /// <summary>
        /// Allows Karmo only once per fight, and tells EndFight to call RemoveKarmoEffect.
        /// </summary>
        private bool _karmoUsed;

        /// <summary>
        /// Makes the Kirusami ENDURANCE drain happen once per fight, in the first round ended with
        /// that weapon equipped.
        /// </summary>
        private bool _kirusamiUsed;

        /// <summary>
        /// Once set, the enemy loses one extra ENDURANCE every round, and EndFight removes the
        /// "Power Strike" modifier.
        /// </summary>
        private bool _isPowerStrikeUsed;

        /// <summary>
        /// Reset at the start of each round. They count ENDURANCE changes made here on top of
        /// Fight's round result, which the result row shows as a bracketed total.
        /// </summary>
        private int _characterAdditionalEnduranceLoss;
        private int _enemyAdditionalEnduranceLoss;

        /// <summary>
        /// Cleared by the setups that take weapons and items away; without it the Grand
        /// Weaponmastery extra damage never applies.
        /// </summary>
        private bool _igniteAvailable = true;

        #endregion

        #region properties

        /// <summary>
        /// Scales the base Mindblast (4) and Kai-surge (8) CS bonuses; it stays 1 unless a section
        /// rule changes it.
        /// </summary>
        private float KaiSurgeMultiplier { get; set; }

        /// <summary>
        /// Added after scaling; a Malavan item sets it to 2.
        /// </summary>
        private int KaiSurgeBonus { get; set; }

        /// <summary>
        /// 0 means no round limit. Otherwise the fight ends after this round and EndFight reports
        /// survival rather than victory.
        /// </summary>
        private int CombatEndsRound { get; set; }

        /// <summary>
        /// Maps each fight type to the section numbers where it applies. The Undead entry drives
        /// Wardstone and Kirusami; the equipped weapon's own Kai type drives its CS bonus.
        /// </summary>
        private Dictionary<FightType, HashSet<int>> KaiWeaponBonuses { get; set; }

        /// <summary>
        /// Makes sure the damage-reduction-depleted alert is shown only once per fight.
        /// </summary>
        private bool DamageReductionAlertDisplayed { get; set; }

        /// <summary>
        /// The round after which CharacterDamageMultiplier is put back to 1; set only together with
        /// a non-default multiplier.
        /// </summary>
        private int CharacterMultiplierLength { get; set; }

        #endregion

        /// <summary>
        /// Sets all four status texts directly from the current character and fight values. Every
        /// handler that changes CS, ENDURANCE or enemy END calls this, so the screen matches the
        /// model after each step.
        /// </summary>
        private void ReBindValues()
        {
            _combatRatioLabel.Text = _fight.CombatRatio.ToString();
            _combatSkillButton.Text = _character.CombatSkillCurrent.ToString();
            _characterEnduranceButton.Text = $"{_character.EnduranceCurrent}/{_character.EnduranceBaseCurrent}";
            _enemyEnduranceButton.Text = $"{_fight.EnemyEND}/{_enemyBaseEndurance}";
        }

        #region constructors

        /// <summary>
        /// Used for fights whose CS change starts after some rounds; the delayed values are stored
        /// first because Init does not touch them.
        /// </summary>
        public FightPage(string enemyName, int enemyCs, int enemyEnd, bool mindblastImmune, bool kaiSurgeImmune, int delayedChangeCs, int delayedChangeLength, int delayedChangeAfter, TaskCompletionSource<bool> tcs, int sectionNumber, Dictionary<FightType, HashSet<int>> kaiWeaponBonuses, int evasionLength = 0)
        {
            _delayedChangeCs = delayedChangeCs;
            _delayedChangeLength = delayedChangeLength;
            _delayedChangeAfter = delayedChangeAfter;

            // Zero change, zero length and no immunity, so the only CS change in this fight comes
            // from the delayed values.
            Init(enemyName, enemyCs, enemyEnd, mindblastImmune, kaiSurgeImmune, 0, 0, false, 0, tcs, sectionNumber, kaiWeaponBonuses, evasionLength);
        }

        /// <summary>
        /// Used for fights with an immediate CS change and/or a number of rounds of immunity for
        /// the character.
        /// </summary>
        public FightPage(string enemyName, int enemyCs, int enemyEnd, bool mindblastImmune, bool kaiSurgeImmune, int changeCs, int changeLength, bool immunity, int immunityLength, TaskCompletionSource<bool> tcs, int sectionNumber, Dictionary<FightType, HashSet<int>> kaiWeaponBonuses, int evasionLength = 0)
        {
            Init(enemyName, enemyCs, enemyEnd, mindblastImmune, kaiSurgeImmune, changeCs, changeLength, immunity, immunityLength, tcs, sectionNumber, kaiWeaponBonuses, evasionLength);
        }

        /// <summary>
        /// Stores the arguments, reduces enemy CS for undead protection, creates the Fight, builds
        /// the page, and then runs the section, Kai weapon, Kirusami and Kai-surge setup. That
        /// setup order matters: later steps read or overwrite what earlier steps set.
        /// </summary>
        private void Init(string enemyName, int enemyCs, int enemyEnd, bool mindblastImmune, bool kaiSurgeImmune, int changeCs, int changeLength, bool immunity, int immunityLength, TaskCompletionSource<bool> tcs, int sectionNumber, Dictionary<FightType, HashSet<int>> kaiWeaponBonuses, int evasionLength)
        {
            _kaiSurgeImmune = kaiSurgeImmune;
            _mindblastImmune = mindblastImmune;
            KaiWeaponBonuses = kaiWeaponBonuses;
            KaiSurgeMultiplier = 1;

            _evasionLength = evasionLength;

            _sectionNumber = sectionNumber;
            _tcs = tcs;
            _enemyBaseEndurance = enemyEnd;
            _changeCs = changeCs;
            _changeLength = changeLength;
            _immunity = immunity;
            _immunityLength = immunityLength;

            // The page works directly on the app's current character, not a copy, so every stat
            // change here outlives the page unless it is removed.
            _character = App.CurrentCharacter;

            var antiUndeadBonus = false;
            
            // Ang'sei lowers enemy CS by 2 in every fight, before the Fight is created, so the
            // reduced value is part of the combat ratio from the start.
            if (_character.HasItem("Ang'sei (Armour of Life)"))
            {
                enemyCs -= 2;
                antiUndeadBonus = true;
            }

            // Wardstone lowers enemy CS by 3 more, but only in sections listed under
            // FightType.Undead. With both items the enemy loses 5 CS.
            if (_character.HasItem("Wardstone") && KaiWeaponBonuses.ContainsKey(FightType.Undead) && KaiWeaponBonuses[FightType.Undead].Contains(_sectionNumber))
            {
                enemyCs -= 3;
                antiUndeadBonus = true;
            }

            // Built after the reductions, so Fight never sees the enemy's unreduced CS.
            _fight = new Fight("Section number: " + sectionNumber, enemyCs, enemyEnd);

            if (changeCs != 0)
            {
                // Named "Current fight modifier" so the round-based removal and the sweep in
                // EndFight can find it by name.
                _character.TryAddStatsModifier(new StatsModifier("Current fight modifier", "CS", changeCs), false);
            }

            if (immunity)
            {
                _fight.Immunity = true;
            }

            Title = " Fight " + enemyName;
            // The combat ratio label binds against this context as well as being set directly by
            // ReBindValues.
            BindingContext = _fight;
            Padding = new Thickness(20, 20, 20, 20);

            var scrollView = new ScrollView { IsClippedToBounds = true, BackgroundColor = Color.Transparent };

            _mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5
            };

            var characterStatus = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto}
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(3.5, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(3.5, GridUnitType.Star)}
                }
            };

            characterStatus.Children.Add(new Label()
            {
                Text = _character.Name,
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);

            // Names longer than 15 characters are replaced with "Enemy"; the names row below uses
            // the same rule.
            characterStatus.Children.Add(new Label()
            {
                Text =  enemyName.Length > 15 ? "Enemy" : enemyName,
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            }, 2, 0);

            characterStatus.Children.Add(new Label()
            {
                Text = "CS",
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 0, 1);

            _combatSkillButton = new ButtonWithPadding()
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            };

            _combatSkillButton.Clicked += CombatSkillButton_Clicked;

            characterStatus.Children.Add(_combatSkillButton, 1, 1);

            // Enabled only when Ang'sei or Wardstone changed the enemy CS, because its handler
            // only explains those two reductions.
            var enemyCsButton = new ButtonWithPadding()
            {
                Text = enemyCs.ToString(),
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                IsEnabled = antiUndeadBonus
            };

            enemyCsButton.Clicked += EnemyCombatSkill_Clicked;

            characterStatus.Children.Add(enemyCsButton, 2, 1);


            characterStatus.Children.Add(new Label()
            {
                Text = "EP",
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 0, 2);

            _characterEnduranceButton = new ButtonWithPadding()
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                IsEnabled = true
            };

            _characterEnduranceButton.Clicked += CharacterEnduranceButton_Clicked;

            characterStatus.Children.Add(_characterEnduranceButton, 1, 2);


            // Always disabled: there is no modifier list to show for the enemy.
            _enemyEnduranceButton = new ButtonWithPadding()
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                IsEnabled = false
            };

            characterStatus.Children.Add(_enemyEnduranceButton, 2, 2);

            _mindblastSwitch = new Switch()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            _mindblastSwitch.Toggled += MindblastSwitch_Toggled;

            // Stays hidden together with Kai-surge unless the character has Kai-surge; see
            // SetKaiSurgeStateInitial.
            _mindblastLayout = new StackLayout
            {
                Children =
                {
                    new Label()
                    {
                        Text = "Mindblast",
                        FontSize = 17,
                        FontAttributes = FontAttributes.Bold
                    },
                    _mindblastSwitch
                },
                Spacing = 0,
                HeightRequest = 23,
                Orientation = StackOrientation.Horizontal
            };

            _kaiSurgeSwitch = new Switch()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            _kaiSurgeSwitch.Toggled += KaiSurgeSwitch_Toggled;

            _kaiSurgeLayout = new StackLayout
            {
                Children =
                {
                    new Label()
                    {
                        Text = "Kai-surge",
                        FontSize = 17,
                        FontAttributes = FontAttributes.Bold
                    },
                    _kaiSurgeSwitch
                },
                Spacing = 0,
                HeightRequest = 23,
                Orientation = StackOrientation.Horizontal
            };

            var combatRatioGrid = new Grid()
            {
                RowDefinitions = { new RowDefinition { Height = 60 }, },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
            };

            _combatRatioLabel = new Label()
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            // Binds to Fight.CombatRatio through the page's BindingContext; ReBindValues also
            // writes the same text.
            _combatRatioLabel.SetBinding(Label.TextProperty, nameof(Fight.CombatRatio));

            var combatRatioLayout = new StackLayout
            {
                Children =
                    {
                        new Label()
                        {
                            Text = "Combat Ratio: ",
                            FontSize = 17,
                            FontAttributes = FontAttributes.Bold,
                            VerticalOptions = LayoutOptions.Center
                        },
                        _combatRatioLabel
                    },
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            combatRatioGrid.Children.Add(combatRatioLayout, 0, 0);

            var crtButton = new ButtonWithPadding() { Text = "COMBAT RESULTS TABLE" };
            crtButton.VerticalOptions = LayoutOptions.Center;
            crtButton.Clicked += CombatResultsButton_Clicked;

            combatRatioGrid.Children.Add(crtButton, 1, 0);

            var buttonsLayout = new Grid()
            {
                RowDefinitions = { new RowDefinition { Height = 60 }, },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
            };

            _changeWeaponButton = new ButtonWithPadding() { Text = "Change Weapon", IsEnabled = true };
            _changeWeaponButton.Clicked += ChangeWeaponButton_Clicked;

            buttonsLayout.Children.Add(_changeWeaponButton, 0, 0);

            // Starts enabled only if at least one CS item, Karmo or Malavan item is usable.
            _useItemsButton = new ButtonWithPadding()
            {
                Text = "Use Items",
                IsEnabled = GetItemsUsableBeforeFight().Count != 0
            };

            _useItemsButton.Clicked += UseItemsButton_Clicked;

            buttonsLayout.Children.Add(_useItemsButton, 1, 0);

            // Shown only to a character with Deliverance who has not used it yet; usable once
            // ENDURANCE is 8 or less.
            _deliveranceButton = new ButtonWithPadding()
            {
                Text = "Use Curing",
                IsEnabled = _character.EnduranceCurrent <= 8,
                IsVisible = _character.Disciplines.Exists(dis => dis == Disciplines.Deliverance) && !_character.DeliveranceUsed
            };
            _deliveranceButton.Clicked += DeliveranceButton_Clicked;

            buttonsLayout.Children.Add(_deliveranceButton, 2, 0);


            var kaiFightButtonsLayout = new Grid()
            {
                RowDefinitions = { new RowDefinition { Height = 60 }, },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
            };

            _executeRoundButton = new ButtonWithPadding() { Text = "Execute round" };
            _executeRoundButton.Clicked += ExecuteRoundButtonClicked;

            // Stays disabled until the round count reaches _evasionLength.
            _evadeFightButton = new ButtonWithPadding() { Text = "Evade fight", IsEnabled = false };
            _evadeFightButton.Clicked += EvadeFight_Clicked;

            _powerStrikeButton = new ButtonWithPadding() { Text = "Use Power Strike", IsEnabled = false };
            _powerStrikeButton.Clicked += PowerStrike_Clicked;

            _kaiBlastButton = new ButtonWithPadding() { Text = "Kai-blast" };
            _kaiBlastButton.Clicked += KaiBlastButtonOnClicked;

            kaiFightButtonsLayout.Children.Add(_executeRoundButton, 0, 0);

            kaiFightButtonsLayout.Children.Add(_kaiBlastButton, 1, 0);

            // Power Strike and Evade share the third slot. Power Strike wins only when there is no
            // evasion round and the character has Magi-magic, at least the second mastery level
            // and more than 3 ENDURANCE, enough to pay its cost.
            if (_character.HasActiveDiscipline(Disciplines.MagiMagic) && _character.KaiMasteryLevel >= KaiMasteryLevel.Second && _character.EnduranceCurrent > 3 && evasionLength == 0)
            {
                kaiFightButtonsLayout.Children.Add(_powerStrikeButton, 2, 0);

                _powerStrikeButton.IsEnabled = true;
            }
            else if (evasionLength != 0)
            {
                kaiFightButtonsLayout.Children.Add(_evadeFightButton, 2, 0);
            }

            var namesLayout = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                }
            };

            namesLayout.Children.Add(new Label()
            {
                Text = _character.Name,
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            }, 0, 0);

            namesLayout.Children.Add(new Label()
            {
                Text = "Random Number",
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            }, 1, 0);

            namesLayout.Children.Add(new Label()
            {
                Text = enemyName.Length > 15 ? "Enemy" : enemyName,
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand
            }, 2, 0);

            // These seven rows take indices 0 to 6; each round's result row is inserted at index
            // 7, just under the names header, so the newest round is shown first.
            _mainLayout.Children.Add(characterStatus);
            _mainLayout.Children.Add(combatRatioGrid);
            _mainLayout.Children.Add(_mindblastLayout);
            _mainLayout.Children.Add(_kaiSurgeLayout);
            _mainLayout.Children.Add(buttonsLayout);
            _mainLayout.Children.Add(kaiFightButtonsLayout);
            _mainLayout.Children.Add(namesLayout);

            scrollView.Content = _mainLayout;
            Content = scrollView;

            // Section rules run first so that later steps see their values. For example, Kirusami
            // can overwrite the EnemyDamageMultiplier a section set, and SetKaiSurgeStateInitial
            // reads the immunity flags and the Kai-surge multiplier.
            ApplySectionFightModifications();

            ApplySectionSpecialEffects(true);

            ApplyKaiWeaponBonuses(true);

            ApplyKirusamiBonuses(true);

            // Turning Mindblast on here fires its Toggled handler, which adds the Mindblast CS
            // modifier before the first round.
            SetKaiSurgeStateInitial();

            ReBindValues();
        }

        #endregion

        /// <summary>
        /// Costs 3 ENDURANCE and adds +1 CS for the rest of the fight; each later round also takes
        /// one extra ENDURANCE from the enemy. The first round disables this button for good, so it
        /// can only be used before that round.
        /// </summary>
        private void PowerStrike_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            _isPowerStrikeUsed = true;
            _character.EnduranceCurrent -= 3;
            _character.TryAddStatsModifier(new StatsModifier("Power Strike", "CS", 1), false);

            ReBindValues();
        }

        /// <summary>
        /// Sets fight mechanics for the current book and section: round limits, damage multipliers
        /// and how long they last, immunity, the Kai-surge multiplier, and rules that take the
        /// weapon away. Sections not listed keep the defaults.
        /// </summary>
        private void ApplySectionFightModifications()
        {
            // A shared setup for psychic fights: no weapon, no weapon change or items, no ignite
            // damage, and Mindblast switched off and marked immune.
            void SetUpPsychicCombat()
            {
                // character is unable to wield any weapons
                _character.UnequipWeapon();

                // he's also unable to either switch weapons or use any items
                _changeWeaponButton.IsEnabled = false;
                _useItemsButton.IsEnabled = false;

                // ignite effect is not applied in psychic combat
                _igniteAvailable = false;

                // designated enemy is immune to mindblast attacks
                _mindblastSwitch.IsToggled = false;
                _mindblastImmune = true;
            }

            switch (_character.CurrentBook)
            {
                case 1:
                    switch (_sectionNumber)
                    {
                        case 5:
                        case 230:
                            // Only the first round is empty-handed: ExecuteRoundButtonClicked asks
                            // for a weapon after round 1 and enables the button again.
                            UserInterfaceHelper.DisplayAlertOnMainThread("Weapon unequipped", "You must fight the first round empty-handed", "OK");
                            _character.UnequipWeapon();
                            _changeWeaponButton.IsEnabled = false;
                            break;
                    }
                    break;
                case 2:
                    switch (_sectionNumber)
                    {
                        case 86:
                        case 269:
                            // Doubles the psychic bonuses, so Mindblast gives +8 CS and Kai-surge
                            // +16.
                            KaiSurgeMultiplier = 2f;
                            break;
                        case 105:
                            UserInterfaceHelper.DisplayAlertOnMainThread("Weapon unequipped", "You must fight the first round empty-handed and you can not use your Kai Weapon afterwards", "OK");
                            _character.UnequipWeapon();
                            _changeWeaponButton.IsEnabled = false;
                            break;
                        case 106:
                        case 245:
                            // The fight ends after round 2 whatever the ENDURANCE totals are.
                            CombatEndsRound = 2;
                            break;
                    }
                    break;
                case 3:
                    switch (_sectionNumber)
                    {
                        case 60:
                            CombatEndsRound = 1;
                            break;
                        case 216:
                            UserInterfaceHelper.DisplayAlertOnMainThread("Weapon unequipped", "You must fight this combat without weapons", "OK");
                            _character.UnequipWeapon();
                            _changeWeaponButton.IsEnabled = false;
                            break;
                    }
                    break;
                case 4:
                    switch (_sectionNumber)
                    {
                        case 53:
                            // Halves the enemy's damage multiplier for the whole fight; no length
                            // is set, so only the immunity check at the end of round 2 could reset
                            // it.
                            _fight.EnemyDamageMultiplier = 0.5;
                            break;
                        case 80:
                            CombatEndsRound = 1;
                            break;
                        case 75:
                        case 136:
                        case 154:
                        case 182:
                            CombatEndsRound = 3;
                            break;
                        case 101:
                        case 265:
                        case 312:
                            // The enemy takes no damage for the first two rounds, after which the
                            // multiplier goes back to 1.
                            _fight.EnemyDamageMultiplier = 0;
                            _enemyImmunityLength = 2;

                            if (_sectionNumber == 101 || _sectionNumber == 312)
                            {
                                UserInterfaceHelper.DisplayAlertOnMainThread("Weapon unequipped", "You must fight this combat without weapons", "OK");
                                _character.UnequipWeapon();
                                _changeWeaponButton.IsEnabled = false;
                            }
                            break;
                    }
                    break;
                case 5:
                    switch (_sectionNumber)
                    {
                        case 140:
                        case 172:
                        case 187:
                        case 222:
                            // Gives Fight a 5-point damage reduction; once it is used up, a single
                            // alert reports it.
                            _fight.EnduranceImmunityInitial = 5;
                            CombatEndsRound = 3;
                            break;
                        case 265:
                            _fight.EnemyDamageMultiplier = 0;
                            _enemyImmunityLength = 1;
                            // The enemy is immune in round 1 while the character's multiplier is
                            // 2, and both are reset after round 1.
                            _fight.CharacterDamageMultiplier = 2;
                            CharacterMultiplierLength = 1;
                            break;
                    }
                    break;
                case 6:
                    switch (_sectionNumber)
                    {
                        case 146:
                        case 215:
                            _fight.EnemyDamageMultiplier = 0;
                            _enemyImmunityLength = 2;
                            break;
                    }
                    break;
                case 8:
                    switch (_sectionNumber)
                    {
                        case 18:
                            _fight.EnemyDamageMultiplier = 0;
                            _enemyImmunityLength = 2;
                            break;
                        case 172:
                        case 225:
                            UserInterfaceHelper.DisplayAlertOnMainThread("No Kai Weapon", "You cannot use your Kai Weapon in this fight.", "OK");
                            // The Kai weapon is unequipped only if it is the equipped one;
                            // ChangeWeapon also leaves it out of the choices for these sections.
                            if (_character.KaiWeapon == _character.EquippedWeapon)
                            {
                                _character.UnequipWeapon();
                            }
                            break;
                        case 243:
                            _fight.EnemyDamageMultiplier = 0;
                            _enemyImmunityLength = 1;
                            break;
                    }
                    break;
                case 9:
                    switch (_sectionNumber)
                    {
                        case 28:
                        case 174:
                        case 207:
                            _fight.Immunity = true;
                            // Section 174 keeps the character immune for 2 rounds, 28 and 207 for
                            // 1.
                            _immunityLength = _sectionNumber == 174 ? 2 : 1;
                            break;
                        case 48:
                        case 194:
                            CombatEndsRound = 1;
                            break;
                        case 54:
                            _fight.EnemyDamageMultiplier = 0;
                            _enemyImmunityLength = 1;
                            break;
                        case 257:
                            _fight.EnemyDamageMultiplier = 0;
                            _enemyImmunityLength = 2;
                            break;
                        case 100:
                            // Kai-surge gives (int)(8 * 0.5) = 4 CS and Mindblast (int)(4 * 0.5) =
                            // 2.
                            KaiSurgeMultiplier = 0.5f;
                            break;
                        case 70:
                        case 222:
                            SetUpPsychicCombat();
                            break;
                        case 116:
                            SetUpPsychicCombat();
                            // Kai-surge gives (int)(8 * 0.75) = 6 CS; Mindblast is immune from the
                            // psychic setup.
                            KaiSurgeMultiplier = 0.75f;
                            break;
                        case 101:
                            // Like the psychic setup, but Mindblast stays usable.
                            _character.UnequipWeapon();
                            _changeWeaponButton.IsEnabled = false;
                            _useItemsButton.IsEnabled = false;

                            _igniteAvailable = false;
                            break;
                        case 83:
                        case 161:
                        case 296:
                            // The character's multiplier is 0 for round 1 only, then set back to
                            // 1.
                            _fight.CharacterDamageMultiplier = 0;
                            CharacterMultiplierLength = 1;
                            break;
                        case 109:
                        case 158:
                            _fight.CharacterDamageMultiplier = 0;
                            CharacterMultiplierLength = 1;
                            break;
                        case 121:
                        case 256:
                            // Kai-surge gives (int)(8 * 0.375) = 3 CS; Mindblast is made immune as
                            // well.
                            KaiSurgeMultiplier = 0.375f;
                            _mindblastImmune = true;
                            break;
                        case 157:
                        case 324:
                            CombatEndsRound = 1;
                            break;
                    }
                    break;
            }

            // Refreshes the status texts because some cases unequip the weapon, which can change
            // CS.
            ReBindValues();
        }

        /// <summary>
        /// Adds, when applyModifier is true, or removes the named CS modifiers tied to the current
        /// book and section. Init passes true, EndFight passes false, and CheckBook9Conditions
        /// passes false after each round for first-round-only bonuses. Removal uses the same name
        /// as the add.
        /// </summary>
        private void ApplySectionSpecialEffects(bool applyModifier)
        {
            switch (_character.CurrentBook)
            {
                case 2:
                    switch (_sectionNumber)
                    {
                        case 67:
                            _useItemsButton.IsEnabled = false;
                            // The discipline check runs again on removal, so the modifier is
                            // removed only if the discipline state matches the one seen when it
                            // was added.
                            if (!_character.HasActiveDiscipline(Disciplines.GrandNexus))
                            {
                                if (applyModifier)
                                {
                                    _character.TryAddStatsModifier(new StatsModifier("Lack of oxygen", "CS", -4), false);
                                }
                                else
                                {
                                    _character.RemoveStatsModifier("Lack of oxygen");
                                }
                            }

                            break;
                    }
                    break;
                case 4:
                    switch (_sectionNumber)
                    {
                        case 75:
                        case 136:
                            if (!_character.HasActiveDiscipline(Disciplines.KaiScreen))
                            {
                                if (applyModifier)
                                {
                                    _character.TryAddStatsModifier(new StatsModifier("No Kai-screen", "CS", -3), false);
                                }
                                else
                                {
                                    _character.RemoveStatsModifier("No Kai-screen");
                                }
                            }

                            break;
                        case 92:
                        case 182:
                        case 264:
                        case 282:
                            if (_character.HasActiveDiscipline(Disciplines.KaiScreen))
                            {
                                if (applyModifier)
                                {
                                    _character.TryAddStatsModifier(new StatsModifier("Kai-screen bonus", "CS", 3), false);
                                }
                                else
                                {
                                    _character.RemoveStatsModifier("Kai-screen bonus");
                                }
                            }
                            break;
                        case 154:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Yellow Vial", "CS", -7), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Yellow Vial");
                            }
                            break;
                    }
                    break;
                case 5:
                    switch (_sectionNumber)
                    {
                        case 140:
                        case 172:
                        case 187:
                        case 222:
                            if (!_character.HasActiveDiscipline(Disciplines.KaiScreen))
                            {
                                if (applyModifier)
                                {
                                    _character.TryAddStatsModifier(new StatsModifier("No Kai-screen", "CS", -3), false);
                                }
                                else
                                {
                                    _character.RemoveStatsModifier("No Kai-screen");
                                }
                            }
                            break;
                        case 312:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Blindness", "CS", -15), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Blindness");
                            }
                            break;
                    }
                    break;
                case 6:
                    switch (_sectionNumber)
                    {
                        case 109:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Prince Leomin support", "CS", 5), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Prince Leomin support");
                            }
                            break;
                    }
                    break;
                case 7:
                    switch (_sectionNumber)
                    {
                        case 37:
                        case 186:
                        case 297:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Gildas support", "CS", 2), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Gildas support");
                            }
                            break;
                    }
                    break;
                case 8:
                    switch (_sectionNumber)
                    {
                        case 39:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Ladder disadvantage", "CS", -4), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Ladder disadvantage");
                            }
                            break;
                        case 63:
                        case 77:
                        case 143:
                        case 179:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Chai troopers support", "CS", 3), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Chai troopers support");
                            }
                            break;
                        case 72:
                        case 115:
                        case 174:
                        case 224:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Sergeant Yeng support", "CS", 1), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Sergeant Yeng support");
                            }
                            break;
                        case 82:
                        case 106:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Chan's trooper support", "CS", 1), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Chan's trooper support");
                            }
                            break;
                        case 200:
                            if (_character.HasActiveDiscipline(Disciplines.Elementalism) || _character.HasActiveDiscipline(Disciplines.GrandNexus))
                            {
                                if (applyModifier)
                                {
                                    _character.TryAddStatsModifier(new StatsModifier("Discipline bonus", "CS", 3), false);
                                }
                                else
                                {
                                    _character.RemoveStatsModifier("Discipline bonus");
                                }
                            }
                            break;
                    }
                    break;
                case 9:
                    switch (_sectionNumber)
                    {
                        case 23:
                        case 242:
                        case 268:
                        case 307:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Frightened horse", "CS", -4), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Frightened horse");
                            }
                            break;
                        case 28:
                        case 207:
                        case 174:
                        case 304:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Quang and the Watchers support", "CS", 6), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Quang and the Watchers support");
                            }
                            break;
                        case 83:
                        case 161:
                        case 296:
                        case 328:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("First round bonus", "CS", 3), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("First round bonus");
                            }
                            break;
                        case 131:
                            if (applyModifier)
                            {
                                _character.TryAddStatsModifier(new StatsModifier("Anseng's support", "CS", 5), false);
                            }
                            else
                            {
                                _character.RemoveStatsModifier("Anseng's support");
                            }
                            break;
                        case 347:
                            if (_character.HasActiveDiscipline(Disciplines.AnimalMastery))
                            {
                                if (applyModifier)
                                {
                                    _character.TryAddStatsModifier(new StatsModifier("Animal Mastery bonus", "CS", 2), false);
                                }
                                else
                                {
                                    _character.RemoveStatsModifier("Animal Mastery bonus");
                                }
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the usable items, applies the chosen one and recomputes whether the button stays
        /// enabled. The action sheet text comes from NameWithStatus and decides the branch: a +2 CS
        /// item, Karmo, or else a Malavan item.
        /// </summary>
        async private void UseItemsButton_Clicked(object sender, EventArgs e)
        {
            // Disabled while the sheet is open so it cannot be opened twice.
            _useItemsButton.IsEnabled = false;
            var items = GetItemsUsableBeforeFight();
            var action = await DisplayActionSheet("Use item", "Return", null, items.Select(it => it.NameWithStatus).ToArray());

            // A dismissed sheet or "Return" changes nothing and only enables the button again.
            if (action != null && action != "Return")
            {
                // The action text is the item's NameWithStatus, so the suffix is stripped to get
                // back the item name used for the modifier and the removal. Malavan items carry
                // " +2 CS Psychic" and are handled last.
                if (action.Contains(" +2 CS") && !action.Contains(" +2 CS Psychic"))
                {
                    var itemName = action.Replace(" +2 CS", "");
                    _character.TryAddStatsModifier(new StatsModifier(itemName, "CS", 2), false);
                    _character.RemoveItem(itemName);
                    _usedItemName = itemName;
                    _csEnhancingItemUsed = true;
                }
                else if (action.Contains("Karmo"))
                {
                    // Uses the first backpack item whose name contains "Karmo"; using it can
                    // change ENDURANCE.
                    await _character.UseItem(_character.BackpackObs.First(i => i.Name.Contains("Karmo")));
                    if (_character.EnduranceCurrent <= 0)
                    {
                        // The player's action menu opens if using the item left the character at 0
                        // or less ENDURANCE.
                        ActionSheetHelper.ShowMenu(_character, null, null);
                    }
                    _karmoUsed = true;
                    // An EP modifier with value 0, so the effect shows up in the EP modifiers
                    // list; EndFight calls RemoveKarmoEffect for it.
                    _character.TryAddStatsModifier(new StatsModifier("Karmo 2x EP", "EP", 0), false);
                }
                else
                {
                    // Any other choice reaches here; this removes the Malavan item and gives the
                    // psychic bonuses +2.
                    var itemName = action.Replace(" +2 CS Psychic", "");
                    _character.RemoveItem(itemName);
                    // Only affects modifiers added after this; the switch toggling below
                    // recomputes an active one, e.g. Mindblast at multiplier 1 goes from 4 to 6.
                    KaiSurgeBonus = 2;
                    if (_mindblastSwitch.IsToggled)
                    {	// rebound the switch - so the text shows right value
                        _mindblastSwitch.IsToggled = false;
                        _mindblastSwitch.IsToggled = true;
                    }
                    else if (_kaiSurgeSwitch.IsToggled)
                    {
                        _kaiSurgeSwitch.IsToggled = false;
                        _kaiSurgeSwitch.IsToggled = true;
                    }
                }

                // Recounts, because the used item or the used-once flags may have emptied the
                // list.
                _useItemsButton.IsEnabled = GetItemsUsableBeforeFight().Count != 0;

                ReBindValues();
            }
            else
            {
                // Enabled again without a recount, since nothing was used.
                _useItemsButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Keeps the button disabled while the weapon sheet is open.
        /// </summary>
        private async void ChangeWeaponButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as ButtonWithPadding;
            button.IsEnabled = false;

            await ChangeWeapon();

            button.IsEnabled = true;
        }

        /// <summary>
        /// Adds or removes the equipped weapon's Kai bonus when the section is listed under that
        /// weapon's Kai type; the amount comes from EquipmentHelper.KaiWeaponBonuses. With no
        /// weapon, or a weapon with no Kai type, nothing happens, so removal must run while the
        /// weapon is still equipped.
        /// </summary>
        private void ApplyKaiWeaponBonuses(bool addBonus)
        {
            if (_character.EquippedWeapon?.KaiWeaponType == null)
            {
                return;
            }

            var weaponKaiType = _character.EquippedWeapon.KaiWeaponType.Value;

            if (KaiWeaponBonuses.ContainsKey(weaponKaiType) && KaiWeaponBonuses[weaponKaiType].Contains(_sectionNumber))
            {
                // Add and remove both build the name "<weapon name> (<type>)", so the removal
                // finds the modifier added for the same weapon.
                if (addBonus)
                    _character.TryAddStatsModifier(new StatsModifier($"{_character.EquippedWeapon.Name} ({weaponKaiType})", "CS", EquipmentHelper.KaiWeaponBonuses[weaponKaiType]), false);
                else
                    _character.RemoveStatsModifier(_character.EquippedWeapon.Name + " (" + weaponKaiType + ")");
            }
        }
        /// <summary>
        /// In undead sections Anseng's Kirusami sets the enemy's damage multiplier to 2, or 3 when
        /// upgraded, and removing it puts the multiplier back to 1. In Init this runs after the
        /// section rules, so its value replaces one they set.
        /// </summary>
        private void ApplyKirusamiBonuses(bool addBonus)
        {
            if (_character.EquippedWeapon?.Name == "Anseng's Kirusami" && KaiWeaponBonuses.ContainsKey(FightType.Undead) && KaiWeaponBonuses[FightType.Undead].Contains(_sectionNumber))
            {
                if (addBonus)
                {
                    _fight.EnemyDamageMultiplier = _character.EquippedWeapon.IsUpgraded ? 3 : 2;
                }
                else
                {
                    _fight.EnemyDamageMultiplier = 1;
                }
            }
        }

        /// <summary>
        /// Restores 20 ENDURANCE once per fight and marks Deliverance used, so SetDeliveranceState
        /// never enables it again.
        /// </summary>
        private void DeliveranceButton_Clicked(object sender, EventArgs e)
        {
            (sender as ButtonWithPadding).IsEnabled = false;
            _character.RestoreEndurance(20);
            _character.DeliveranceUsed = true;

            // Healing can lift ENDURANCE back above the Kai-surge threshold, so the controls are
            // enabled again now instead of waiting for the next round, unless Kai-blast was used
            // this round.
            if (_kaiSurgeLayout.IsVisible && !_kaiBlastUsed)
            {
                _kaiSurgeSwitch.IsEnabled = _kaiBlastButton.IsEnabled = !_kaiSurgeImmune;
                _mindblastSwitch.IsEnabled = !_mindblastImmune;
            }

            ReBindValues();
        }

        /// <summary>
        /// Guards that stop the two Toggled handlers from undoing each other. Turning Kai-surge on
        /// while Mindblast is on clears _mindblastMayTurnOffKaiSurge and turns Mindblast off.
        /// Mindblast's handler then skips turning Kai-surge off and only removes its own modifier.
        /// Each flag is set back to true when its own switch is turned on.
        /// </summary>
        private bool _kaiSurgeMayTurnOffMindblast = true;
        private bool _mindblastMayTurnOffKaiSurge = true;

        /// <summary>
        /// Switches Kai-surge on and off. Kai-surge and Mindblast can't be active at the same time - turning Kai-surge on turns Mindblast off.
        /// </summary>
        void KaiSurgeSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // if Mindblast is active - turn it off
            if (_mindblastSwitch.IsEnabled && _mindblastSwitch.IsToggled && _kaiSurgeMayTurnOffMindblast)
            {
                // _mindblastMayTurnOffKaiSurge stops MindblastSwitch_Toggled, fired by the line below, from
                // switching Kai-surge back off while it is being turned on.
                _mindblastMayTurnOffKaiSurge = false;
                _mindblastSwitch.IsToggled = false;
            }

            if (e.Value)
            {
                _mindblastMayTurnOffKaiSurge = true;

                // The bonus is (int)(8 * multiplier + bonus), for example 8 at the defaults, 10
                // with a Malavan item, and 3 in sections using 0.375.
                _character.TryAddStatsModifier(new StatsModifier(EnumUtils.StringValueOf(Disciplines.KaiSurge), "CS", (int)(8 * KaiSurgeMultiplier + KaiSurgeBonus)), false);
            }
            else
            {
                _character.RemoveStatsModifier(EnumUtils.StringValueOf(Disciplines.KaiSurge));
                _combatRatioLabel.Text = _fight.CombatRatio.ToString();
            }

            ReBindValues();
        }

        /// <summary>
        /// Switches Mindblast on and off. Kai-surge and Mindblast can't be active at the same time - turning Mindblast on turns Kai-surge off.
        /// </summary>
        void MindblastSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // if Kai-surge is active - turn it off
            if (_kaiSurgeSwitch.IsToggled && _mindblastMayTurnOffKaiSurge)
            {
                // _kaiSurgeMayTurnOffMindblast blocks the reverse cascade from KaiSurgeSwitch_Toggled.
                _kaiSurgeMayTurnOffMindblast = false;
                _kaiSurgeSwitch.IsToggled = false;
            }

            if (e.Value)
            {
                _kaiSurgeMayTurnOffMindblast = true;

                // The bonus is (int)(4 * multiplier + bonus), for example 4 at the defaults; the
                // cast drops fractions, so 4 * 0.375 gives 1.
                _character.TryAddStatsModifier(new StatsModifier("Mindblast", "CS", (int)(4 * KaiSurgeMultiplier + KaiSurgeBonus)), false);
            }
            else
            {
                _character.RemoveStatsModifier("Mindblast");
                _combatRatioLabel.Text = _fight.CombatRatio.ToString();
            }

            ReBindValues();
        }

        /// <summary>
        /// Controller of combat
        /// </summary>
        async private void ExecuteRoundButtonClicked(object sender, EventArgs e)
        {
            // Power Strike is disabled here for good; items and the round button come back only if
            // the fight goes on.
            _executeRoundButton.IsEnabled = false;
            _useItemsButton.IsEnabled = false;
            _powerStrikeButton.IsEnabled = false;

            // executes round & displays the random number
            var result = await _fight.ExecuteOneRound();

            var roundDetail = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                }
            };

            var firstRowLabel = new Label()
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };

            roundDetail.Children.Add(firstRowLabel, 0, 0);

            roundDetail.Children.Add(new Label()
            {
                Text = result[1],
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            }, 1, 0);

            var secondRowLabel = new Label()
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };

            roundDetail.Children.Add(secondRowLabel, 2, 0);

            // Inserting at index 7 puts the new row above earlier rounds, just under the names
            // header.
            _mainLayout.Children.Insert(7, roundDetail);

            // Reset every round; the lines below add ENDURANCE changes that Fight did not count in
            // result.
            _characterAdditionalEnduranceLoss = 0;
            _enemyAdditionalEnduranceLoss = 0;

            // endurance loss from external effects, not included in round results
            if (_kaiSurgeSwitch.IsToggled)
            {
                // Kai-surge costs 1 ENDURANCE per round while on, 2 in book 9 section 116.
                _characterAdditionalEnduranceLoss++;
                _character.EnduranceCurrent -= 1;

                if (_character.CurrentBook == 9 && _sectionNumber == 116)
                {
                    _character.EnduranceCurrent -= 1;
                    _characterAdditionalEnduranceLoss++;
                }
            }

            // After a Power Strike the enemy loses one extra ENDURANCE every round.
            if (_isPowerStrikeUsed)
            {
                _enemyAdditionalEnduranceLoss++;
                _fight.EnemyEND--;
            }

            // Grand Weaponmastery at the fifth mastery level takes one more enemy ENDURANCE each
            // round with an edged non-magical weapon, unless the section turned ignite off.
            if (_character.HasActiveDiscipline(Disciplines.GrandWeaponmastery)
                && _character.KaiMasteryLevel >= KaiMasteryLevel.Fifth
                && _character.EquippedWeapon != null
                && _igniteAvailable
                && _character.EquippedWeapon?.IsEdgedNonMagicalWeapon == true)
            {
                _enemyAdditionalEnduranceLoss++;
                _fight.EnemyEND--;
            }

            // Runs after the round, so the Kirusami drain is counted in this round's bracketed
            // total.
            CheckKirusamiStatus();

            if (_character.CurrentBook == 9)
            {
                // It is not awaited, so anything it does after its first await, such as the +5 END
                // and CS in section 100, may happen after the labels and end checks below.
                CheckBook9Conditions(result);
            }

            // update round values for both actors
            firstRowLabel.Text = $"{_character.EnduranceCurrent} (-{result[0]})";

            // Shows the character's ENDURANCE after all changes, Fight's loss in parentheses and,
            // when extras applied, the total in brackets: "17 (-3)[-4]" for a loss of "3" plus 1
            // Kai-surge point. A non-numeric result shows no bracket.
            if (Int32.TryParse(result[0], out var characterEnduranceLoss) && _characterAdditionalEnduranceLoss != 0)
            {
                firstRowLabel.Text += $"[-{characterEnduranceLoss + _characterAdditionalEnduranceLoss}]";
            }

            secondRowLabel.Text = $"{_fight.EnemyEND} (-{result[2]})";

            if (Int32.TryParse(result[2], out var enemyEnduranceLoss) && _enemyAdditionalEnduranceLoss != 0)
            {
                secondRowLabel.Text += $"[-{enemyEnduranceLoss + _enemyAdditionalEnduranceLoss}]";
            }

            // Checked in this order: the character at 0 or less ENDURANCE opens the action menu
            // without calling EndFight, then evasion, then enemy defeat or the round limit. No
            // branch enables the round button except the last one.
            if (_character.EnduranceCurrent <= 0)
            {
                // no ENDURANCE left - show player action sheet
                ActionSheetHelper.ShowMenu(_character, null, null);
            }
            else if (_evaded)
            {
                EndFight(_evaded);
            }
            else if (_fight.EnemyEND <= 0 || (CombatEndsRound != 0 && _fight.Rounds == CombatEndsRound))
            {
                EndFight(false);
            }
            else
            {
                // The alert appears once, after the 5-point reduction set in Init has been used
                // up.
                if (_fight.EnduranceImmunityInitial != 0 && _fight.EnduranceImmunity == 0 && !DamageReductionAlertDisplayed)
                {
                    DamageReductionAlertDisplayed = true;
                    await DisplayAlert("Damage Reduction", $"The {_fight.EnduranceImmunityInitial} ENDURANCE damage reduction has been depleted.", "OK");
                }

                // Deliverance handling
                SetDeliveranceState();

                // Uses equality, so the Evade button is enabled at exactly that round and stays
                // enabled because nothing disables it until it is pressed.
                if (_evasionLength != 0 && _fight.Rounds == _evasionLength)
                {
                    _evadeFightButton.IsEnabled = true;
                }

                // switch CS back to default value
                if (_fight.Rounds == _changeLength)
                {
                    await DisplayAlert("CS change", "Combat skill restored to default value", "OK");
                    _character.RemoveStatsModifier("Current fight modifier");
                    ReBindValues();
                }

                // apply delayed CS change
                if (_fight.Rounds == _delayedChangeAfter)
                {
                    // Example: after 2 and length 3, the modifier is added after round 2,
                    // _changeLength becomes 5, and the removal above fires after round 5.
                    await DisplayAlert("CS change", "Combat skill modifier applied", "OK");
                    _character.TryAddStatsModifier(new StatsModifier("Current fight modifier", "CS", _delayedChangeCs), false);
                    // Restored like an immediate change once its length in rounds has passed.
                    _changeLength = _fight.Rounds + _delayedChangeLength;
                    ReBindValues();
                }

                // remove character immunity
                if (_fight.Rounds == _immunityLength)
                {
                    // Ends the immunity set from the constructor or by a book 9 section rule.
                    await DisplayAlert("Immunity ended", "You are no longer immune", "OK");
                    _fight.Immunity = false;
                }

                // remove enemy immunity
                if (_fight.Rounds == _enemyImmunityLength)
                {
                    await DisplayAlert("Immunity ended", "The enemy is no longer immune", "OK");
                    _fight.EnemyDamageMultiplier = 1;
                }

                // remove character damage multiplier
                if (_fight.Rounds == CharacterMultiplierLength)
                {
                    await DisplayAlert("Damage change", $"You no longer take {_fight.CharacterDamageMultiplier}x damage", "OK");
                    _fight.CharacterDamageMultiplier = 1;
                }

                // Kai-surge handling
                await SetKaiSurgeStateAfterRound();

                // first round is fought empty-handed - let the player pick a weapon afterwards
                if (_character.CurrentBook == 1 && (_sectionNumber == 5 || _sectionNumber == 230) ||
                    _character.CurrentBook == 2 && _sectionNumber == 105)
                {
                    // After round 1 of these empty-handed sections the player picks a weapon; in
                    // book 2 section 105 the Kai weapon is left out of the list.
                    if (_fight.Rounds == 1)
                    {
                        await ChangeWeapon();
                        _changeWeaponButton.IsEnabled = true;
                    }
                }

                // Enabled again only on this path, so a finished or lost fight takes no more
                // rounds.
                _executeRoundButton.IsEnabled = true;
                ReBindValues();
            }
        }

        /// <summary>
        /// The drain is counted in _characterAdditionalEnduranceLoss so the round row shows it: 3
        /// points, or 4 when upgraded.
        /// </summary>
        private void CheckKirusamiStatus()
        {
            // Kirusami drains the wielder's ENDURANCE once per fight - more if it's upgraded
            if (_character.EquippedWeapon?.Name == "Anseng's Kirusami" && !_kirusamiUsed)
            {
                _kirusamiUsed = true;
                var damage = _character.EquippedWeapon.IsUpgraded ? 4 : 3;
                _character.EnduranceCurrent -= damage;
                _characterAdditionalEnduranceLoss += damage;
            }
        }
        /// <summary>
        /// Book 9 rules checked after each round; only the first matching branch runs. Some show a
        /// section's text, some change enemy stats, and some change ENDURANCE while counting it in
        /// the bracketed totals.
        /// </summary>
        async private void CheckBook9Conditions(string[] roundResult)
        {
            // In sections 66 and 265, if the enemy is still standing after round 3, section 49's
            // text is shown.
            if ((_sectionNumber == 66 || _sectionNumber == 265) && _fight.Rounds == 3)
            {
                if (_fight.EnemyEND <= 0)
                {
                    return;
                }

                await DisplayAlertForSection(49);
            }
            else if (_sectionNumber == 100)
            {
                if (_fight.Rounds == 6)
                {
                    if (_fight.EnemyEND <= 0)
                    {
                        return;
                    }
                    else
                    {
                        // After round 6 against a standing enemy, section 50's text is shown and
                        // the enemy gains 5 END and 5 CS; after round 7 the 5 CS is taken away
                        // again.
                        await DisplayAlertForSection(50);
                        _fight.EnemyEND += 5;
                        _fight.EnemyCS += 5;
                    }
                }
                else if (_fight.Rounds == 7)
                {
                    _fight.EnemyCS -= 5;
                }
            }
            else if (_sectionNumber == 54 && _fight.Rounds == 1 || _sectionNumber == 60 || _sectionNumber == 100)
            {
                // Costs one extra ENDURANCE after round 1 of section 54 and after every round of
                // section 60.
                _characterAdditionalEnduranceLoss++;
                _character.EnduranceCurrent -= 1;
            }
            else if (_sectionNumber == 70)
            {
                // In section 70 the character gets one ENDURANCE back each round, so the bracketed
                // total is smaller: a loss of "3" shows "[-2]".
                _characterAdditionalEnduranceLoss--;
                _character.EnduranceCurrent += 1;
            }

            // first round bonus is gone from second round
            else if (_sectionNumber == 83 || _sectionNumber == 161 || _sectionNumber == 296 || _sectionNumber == 328)
            {
                // Effect would be exactly the same, simply call CS removal again
                ApplySectionSpecialEffects(false);
            }

            // enemy loses one more ENDURANCE point when it loses more than 3 in a round
            else if (_sectionNumber == 342)
            {
                // A non-numeric enemy loss parses as 0, so no extra point is taken. A loss of 4
                // takes one more.
                Int32.TryParse(roundResult[2], out var enemyRoundLoss);
                if (enemyRoundLoss > 3)
                {
                    _fight.EnemyEND--;
                    _enemyAdditionalEnduranceLoss++;
                }
            }

            // Runs before any await above finishes, so the status texts may be refreshed again by
            // later code.
            ReBindValues();
        }

        /// <summary>
        /// Only ever enables; Deliverance is disabled by its own click.
        /// </summary>
        private void SetDeliveranceState()
        {
            // enable Deliverance button
            if (_character.EnduranceCurrent <= 8 && !_character.DeliveranceUsed)
            {
                _deliveranceButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Runs at the end of every round that does not end the fight. At 6 or less ENDURANCE
        /// Kai-surge, and at the fifth level Kai-blast, are switched off. At 7 or more they are
        /// enabled again unless immune, and Mindblast is enabled unless immune.
        /// </summary>
        async private Task SetKaiSurgeStateAfterRound()
        {
            // Kai-surge
            if (_kaiSurgeLayout.IsVisible
                && _character.EnduranceCurrent <= 6)
            {
                // Records whether anything was usable before this round, so the alert appears when
                // Kai-surge is first lost and not again on later low-ENDURANCE rounds.
                var oldState = _kaiSurgeSwitch.IsEnabled || _kaiBlastUsed;
                _kaiSurgeSwitch.IsToggled = false;
                _kaiSurgeSwitch.IsEnabled = false;

                var disableText = "You can no longer use Kai-surge";

                if (_character.KaiMasteryLevel >= KaiMasteryLevel.Fifth)
                {
                    disableText += " or Kai-blast";
                    _kaiBlastButton.IsEnabled = false;
                }
                if (oldState)
                {
                    await DisplayAlert("Kai-surge", disableText, "OK");
                }
            }
            else if (_kaiSurgeLayout.IsVisible && _character.EnduranceCurrent >= 7)
            {
                // Kai-blast may have disabled the switches this round; they come back here if
                // ENDURANCE is high enough.
                _kaiSurgeSwitch.IsEnabled = _kaiBlastButton.IsEnabled = !_kaiSurgeImmune;
                _mindblastSwitch.IsEnabled = !_mindblastImmune;
            }

            // Clearing the flag lets Deliverance re-enable the controls in later rounds.
            _kaiBlastUsed = false;
        }

        /// <summary>
        /// Sets up the psychic controls once, at the end of Init, after the section rules have set
        /// the immunity flags and multiplier.
        /// </summary>
        private void SetKaiSurgeStateInitial()
        {
            // Book 9, section 70 keeps the default state
            if (_character.CurrentBook == 9 && _sectionNumber == 70)
            {
                return;
            }

            if (_character.HasActiveDiscipline(Disciplines.KaiSurge))
            {
                // The same threshold as after each round: Kai-surge needs more than 6 ENDURANCE
                // and no immunity.
                var enabledState = !_kaiSurgeImmune && _character.EnduranceCurrent > 6;

                _kaiSurgeSwitch.IsEnabled = _kaiBlastButton.IsEnabled = enabledState;
                // Mindblast starts switched on when the enemy is not immune; that fires its
                // handler, which adds the CS modifier.
                _mindblastSwitch.IsEnabled = _mindblastSwitch.IsToggled = !_mindblastImmune;

                if (_character.KaiMasteryLevel >= KaiMasteryLevel.Fifth)
                {
                    _kaiBlastButton.IsEnabled = enabledState;
                }
                else
                {
                    // Below the fifth rank the Kai-blast button is hidden entirely, so the enabled
                    // state set above does not matter.
                    _kaiBlastButton.IsVisible = false;
                }
            }
            else
            {
                // Without Kai-surge all three psychic controls are hidden, so Mindblast is not
                // offered either.
                _mindblastLayout.IsVisible = false;
                _kaiSurgeLayout.IsVisible = false;
                _kaiBlastButton.IsVisible = false;
            }
        }

        /// <summary>
        /// Refused while the enemy's damage multiplier is 0. Otherwise it switches off and disables
        /// both psychic switches for the round, removing their modifiers. The damage is applied
        /// directly to enemy END, not through the multiplier, and the blast costs 4 ENDURANCE.
        /// </summary>
        async private void KaiBlastButtonOnClicked(object sender, EventArgs e)
        {
            if (_fight.EnemyDamageMultiplier == 0)
            {
                await DisplayAlert("Immunity", "Enemy is immune this turn, it is not possible to use Kai-blast.", "OK");
                return;
            }

            _kaiBlastButton.IsEnabled = false;

            _mindblastSwitch.IsToggled = false;
            _mindblastSwitch.IsEnabled = false;
            _kaiSurgeSwitch.IsToggled = false;
            _kaiSurgeSwitch.IsEnabled = false;

            var firstNumber = await RandomNumberHelper.GetRandomNumber();
            // A draw of 0 counts as 1, so each number adds at least 1 damage.
            firstNumber = firstNumber == 0 ? 1 : firstNumber;
            var damageDealt = firstNumber;
            var secondNumber = 0;

            // Book 9 section 100 uses a single number; the alert then reads, for example, "7 + 0 =
            // 7".
            if (_character.CurrentBook != 9 || _sectionNumber != 100)
            {
                secondNumber = await RandomNumberHelper.GetRandomNumber();
                secondNumber = secondNumber == 0 ? 1 : secondNumber;
                damageDealt += secondNumber;
            }

            _fight.EnemyEND -= damageDealt;
            // Example: draws 0 and 7 deal 1 + 7 = 8 damage to the enemy, and the character pays 4
            // ENDURANCE.
            _character.EnduranceCurrent -= 4;
            _kaiBlastUsed = true;

            SetDeliveranceState();

            ReBindValues();

            await DisplayAlert("Kai-blast", $"Kai-blast dealt {firstNumber} + {secondNumber} = {damageDealt} damage.", "OK");

            // A kill ends the fight at once without a round; otherwise the next round goes on as
            // usual.
            if (_fight.EnemyEND <= 0)
            {
                EndFight(false);
            }
        }

        /// <summary>
        /// Removes the fight-scoped modifiers, shows the outcome, records the fight, completes _tcs
        /// and closes the page. Kai weapon bonuses are removed first, while the weapon is still
        /// equipped.
        /// </summary>
        async private void EndFight(bool evaded)
        {
            if (!string.IsNullOrEmpty(_usedItemName))
            {
                _character.RemoveStatsModifier(_usedItemName);
            }

            if (_karmoUsed)
            {
                _character.RemoveKarmoEffect();
            }

            // Undoes the Kai weapon bonus and the section CS effects added in Init.
            ApplyKaiWeaponBonuses(false);
            ApplySectionSpecialEffects(false);

            // Turning the switches off fires their handlers, which remove the Mindblast and
            // Kai-surge modifiers.
            _mindblastSwitch.IsToggled = false;
            _kaiSurgeSwitch.IsToggled = false;

            // Copied with ToList first, because removing modifiers while enumerating
            // StatsModifiers would change the collection being read. This also catches Kai weapon
            // bonuses left over from earlier weapon changes.
            foreach (var modifier in _character.StatsModifiers.Where(m => m.Name == "Current fight modifier" || EquipmentHelper.ContainsKaiWeaponBonus(m.Name)).ToList())
            {
                _character.RemoveStatsModifier(modifier.Name);
            }

            if (_isPowerStrikeUsed)
            {
                _character.RemoveStatsModifier("Power Strike");
            }

            // A short pause before the result alert.
            await Task.Delay(333);

            if (evaded)
            {
                _fight.Evaded = true;
                await DisplayAlert("Evaded", "You have evaded the fight", "Return to section page");
            }
            else if (CombatEndsRound != 0)
            {
                // Any fight with a round limit reports survival here, even when it ended because
                // the enemy's ENDURANCE reached zero.
                await DisplayAlert("Still alive", string.Format("You are still alive after {0} rounds", CombatEndsRound), "Return to section page");
            }
            else
            {
                await DisplayAlert("Victory", "You have won", "Return to section page");
            }

            // Recorded on the character after the outcome alert is closed.
            _character.Fights.Add(_fight);

            // Lets the code that opened this page continue.
            _tcs.SetResult(true);

            await Navigation.PopModalAsync();
        }
        /// <summary>
        /// Offers the non-bow, non-confiscated weapons and equips the chosen one; the cancel choice
        /// "Empty-handed" unequips. Bonuses are removed while the old weapon is still equipped,
        /// because their names are built from it, and then applied again for the new weapon.
        /// </summary>
        private async Task ChangeWeapon()
        {
            var weapons = _character.Items.Where(it => it.WeaponType != null && !it.IsBow() && !it.IsConfiscated).ToList();
            var kaiWeapon = weapons.FirstOrDefault(w => w.KaiWeaponType != null);
            // In these sections the Kai weapon is left out of the list so it cannot be picked.
            if ((_character.CurrentBook == 2 && _sectionNumber == 105) || (_character.CurrentBook == 8 && (_sectionNumber == 172 || _sectionNumber == 225)))
            {
                if (kaiWeapon != null)
                    weapons.Remove(kaiWeapon);
            }
            // A null result leaves the weapon unchanged; "Empty-handed" unequips without equipping
            // anything.
            var action = await DisplayActionSheet("Change weapon", "Empty-handed", null, weapons.Select(it => it.Name).ToArray());

            if (action != null)
            {
                // Undo bonuses before unequipping, because ApplyKaiWeaponBonuses does nothing once
                // no weapon is equipped.
                ApplyKaiWeaponBonuses(false);
                ApplyKirusamiBonuses(false);
                _character.UnequipWeapon();

                if (action != "Empty-handed")
                {
                    _character.EquipWeapon(weapons.FirstOrDefault(it => it.Name == action));
                    ApplyKaiWeaponBonuses(true);
                    ApplyKirusamiBonuses(true);
                }
            }

            ReBindValues();
        }
        /// <summary>
        /// Evading still fights one more round; the round handler then sees _evaded and ends the
        /// fight as evaded, unless the character's ENDURANCE reached zero.
        /// </summary>
        private void EvadeFight_Clicked(object sender, EventArgs e)
        {
            (sender as ButtonWithPadding).IsEnabled = false;
            _evaded = true;

            ExecuteRoundButtonClicked(sender, e);
        }

        /// <summary>
        /// Returning true makes the hardware back button do nothing; this class closes the page
        /// through PopModalAsync in EndFight.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Disabled while the CS modifiers alert is open so it cannot be opened twice.
        /// </summary>
        async private void CombatSkillButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as ButtonWithPadding;
            button.IsEnabled = false;

            await DisplayAlert("CS modifiers", _character.ModifiersStringList("CS"), "Return");

            button.IsEnabled = true;
        }

        /// <summary>
        /// Lists the enemy CS reductions under the same conditions Init used to apply them, one per
        /// line.
        /// </summary>
        async private void EnemyCombatSkill_Clicked(object sender, EventArgs e)
        {
            var button = sender as ButtonWithPadding;
            button.IsEnabled = false;

            var text = "";
            if (_character.HasItem("Ang'sei (Armour of Life)"))
            {
                text += "-2 Ang'sei (Armour of Life)";
            }

            if (_character.HasItem("Wardstone") && KaiWeaponBonuses.ContainsKey(FightType.Undead) && KaiWeaponBonuses[FightType.Undead].Contains(_sectionNumber))
            {
                if (!string.IsNullOrWhiteSpace(text))
                {
                    text += "\n";
                }
                text += "-3 Wardstone";
            }

            await DisplayAlert("CS modifiers", text, "Return");

            button.IsEnabled = true;
        }

        async private void CharacterEnduranceButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as ButtonWithPadding;
            button.IsEnabled = false;

            await DisplayAlert("EP modifiers", _character.ModifiersStringList("EP"), "Return");

            button.IsEnabled = true;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, an item qualifies if it is an unused-status,
        /// unconfiscated backpack item that changes CS while no CS item has been used, or is Karmo
        /// not yet used, or is any Malavan item.
        /// </summary>
        private List<Item> GetItemsUsableBeforeFight()
        {
            return _character.Items.Where(it => it.ItemStatus == null && it.StorageType == StorageType.Backpack && !it.IsConfiscated && it.ChangeCS != 0 && !_csEnhancingItemUsed
                || it.Name.Contains("Karmo") && !_karmoUsed
                || it.Name.Contains("Malavan")).ToList();
        }

        /// <summary>
        /// Opens the combat results table image in a pinch-to-zoom container on a modal page.
        /// </summary>
        async private void CombatResultsButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var staticImage = new Image();
            var fileName = CombatRulesPage.GetCombatResultsPath();
            staticImage.Source = ImageSource.FromResource(fileName);

            var container = new PinchToZoomContainer
            {
                Content = staticImage
            };

            await Navigation.PushModalAsync(new ContentPage
            {
                Content = container,
                Title = "Combat results table"
            });

            // Enabled again once the modal has been pushed.
            button.IsEnabled = true;
        }

        /// <summary>
        /// Loads the current book's "sect&lt;number&gt;.htm", for example "sect49.htm" for 49, and
        /// shows its main text in an alert. If the document is missing, nothing is shown.
        /// </summary>
        private async Task DisplayAlertForSection(int sectionNumber)
        {
            var fileName = $"sect{sectionNumber}.htm";
            var currentDoc = await ProfileManager.GetHtmlDocument(_character.CurrentBook, fileName);

            if (currentDoc == null)
            {
                return;
            }

            // Takes the first div whose class contains "maintext"; First throws if there is none.
            var mainTextNode = currentDoc.DocumentNode.DescendantsAndSelf().First(x => x.Name == "div" && x.Attributes["class"] != null && x.Attributes["class"].Value.Contains("maintext"));

            var paragraphs = mainTextNode.DescendantsAndSelf().Where(d => d.Name == "p" && d.Attributes["class"] == null);

            // Only paragraphs without a class attribute are kept, HTML-decoded and joined with
            // blank lines.
            var changedText =
                    string.Join(Environment.NewLine + Environment.NewLine,
                    paragraphs.Select(m => HttpUtility.HtmlDecode(m.InnerText)));

            await UserInterfaceHelper.DisplayAlert("Fight Change", changedText, "OK");
        }
    }
}
