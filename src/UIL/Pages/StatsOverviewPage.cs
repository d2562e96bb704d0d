/*
 * Shows a read-only summary of the current character for copying onto paper: an intro text with a
 * shop link button, Kai level and its combat skill and endurance bonuses, disciplines, mastered
 * weapons when Grand Weaponmastery is active, the currencies and arrows, then the weapon, backpack
 * and special item lists. The character is read once in the constructor and every row is a label
 * added to MainLayout, so later changes to the character are not reflected. Item labels open a
 * description alert when tapped.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Helpers.Alerts;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class StatsOverviewPage : ContentPage
    {
        private readonly Character _character;

        public StackLayout MainLayout { get; set; }

        public StatsOverviewPage()
        {
            Title = " Stats overview";

            Padding = new Thickness(20, 20, 20, 20);

            // Captured once; all rows below read this reference, so it must be set before
            // CreateStatsOverviewLayout runs.
            _character = App.CurrentCharacter;

            ScrollView scrollView = new ScrollView { IsClippedToBounds = true, BackgroundColor = Color.Transparent };

            MainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            CreateStatsOverviewLayout();

            scrollView.Content = MainLayout;
            Content = scrollView;
        }

        /// <summary>
        /// Only appends to MainLayout and never clears it, so calling it again adds a second copy
        /// of every row.
        /// </summary>
        public void CreateStatsOverviewLayout()
        {
            // Body text follows the section font settings read at build time, while the stat
            // headers below use a fixed size of 20.
            MainLayout.Children.Add(new Label
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = "You can use this page to transfer your stats to a printed version of the New Order books available from www.magnamund.com. The next book available book in the series is called Dead in the Deep. Please support the production of new books from the world of Magnamund by buying the new books."
            });

            ButtonWithPadding eshopBtn = new ButtonWithPadding
            {
                Text = "VISIT MAGNAMUND E-SHOP",
                IsEnabled = true
            };
            eshopBtn.Clicked += (sender, e) =>
            {
                WebSiteHelper.OpenWebSite("https://magnamund.com");
            };

            MainLayout.Children.Add(eshopBtn);

            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = "Kai Level: " + _character.KaiMasteryLevel.StringValueOf()
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Base Combat Skill: {_character.CombatSkillBase}"
            });
            // The combat skill bonus is the enum's underlying number; for example a level whose
            // value is 3 shows a bonus of 3.
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Kai Level Combat Skill bonus: {(int)_character.KaiMasteryLevel}"
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Base Endurance: {_character.EnduranceBase}"
            });
            // The endurance bonus is twice that number, so the same level with value 3 shows 6.
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Kai Level Endurance bonus: {(int)_character.KaiMasteryLevel * 2}"
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = "Disciplines:"
            });

            foreach (Disciplines discipline in _character.Disciplines)
            {
                MainLayout.Children.Add(new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text = discipline.StringValueOf()
                });
            }

            // The mastered weapons header and list are only added while Grand Weaponmastery is
            // active; otherwise the section is omitted entirely.
            if (_character.HasActiveDiscipline(Disciplines.GrandWeaponmastery))
            {
                MainLayout.Children.Add(new Label
                {
                    FontSize = 20,
                    Text = "Mastered Weapons:"
                });

                foreach (WeaponType weaponType in _character.MasteredWeapons)
                {
                    MainLayout.Children.Add(new Label
                    {
                        FontSize = App.SectionFontSize,
                        FontFamily = App.FontFamily,
                        Text = weaponType.StringValueOf()
                    });
                }
            }

            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Gold Crowns: {_character.GoldCrowns }"
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Lunes: {_character.Lunes}"
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Nobles: {_character.Nobles}"
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Rens: {_character.Rens}"
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Ains: {_character.Ains}"
            });
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = $"Arrows: {_character.Arrows}"
            });


            // The three item lists are rendered in this order with the same header-plus-labels
            // layout.
            GenerateItemList(_character.WeaponsObs, "Weapons:");

            GenerateItemList(_character.BackpackObs, "Backpack:");

            GenerateItemList(_character.SpecialItemsObs, "Special Items:");
        }

        private void GenerateItemList(System.Collections.Generic.IEnumerable<Item> items, string labelText)
        {
            MainLayout.Children.Add(new Label
            {
                FontSize = 20,
                Text = labelText
            });

            // An empty collection still produces its header label, with no item rows beneath it.
            foreach (var item in items)
            {
                Label itemLabel = new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text = item.NameWithStatus
                };

                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                itemLabel.GestureRecognizers.Add(recognizer);
                // The lambda captures the loop's item, which is a fresh variable per iteration in
                // C# foreach, so each label shows the name and description of its own item.
                recognizer.Tapped += (s, e) =>
                {
                    UserInterfaceHelper.DisplayAlert(item.NameWithStatus, item.Description, "Return");
                };

                MainLayout.Children.Add(itemLabel);
            }
        }
    }
}
