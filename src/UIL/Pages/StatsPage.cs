/*
 * Builds a stats screen for the app's current character. It shows a two-column grid with Combat
 * Skill and Endurance as large tappable buttons, a list of disciplines headed by the Kai mastery
 * level, and, when Grand Weaponmastery is active, a list of mastered weapons. Every value is read
 * once in the constructor, so the page does not change if the character changes afterward. Tapping
 * a stat button opens an alert that lists that stat's modifiers, and the list handlers clear any
 * selection.
 */
using System.Collections.Generic;
using Xamarin.Forms;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.Helpers;

namespace LoneWolf.Droid.UIL.Pages
{
    public class StatsPage : ContentPage
    {
        /// <summary>
        /// The character captured when the page was built; both click handlers read their modifiers
        /// from it.
        /// </summary>
        Character cha;

        public StatsPage()
        {
            // This is read only once, so a page created before the current character changes keeps
            // showing the old one.
            cha = App.CurrentCharacter;
            this.Title = "Stats";
            Padding = new Thickness(20, 20, 20, 20);

            var mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15,
            };

            /* COMBAT SKILL ENDURANCE BUTTONS */

            var combatSkillEnduranceGrid = new Grid
            {
                RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
            };
            // Row 0 holds the two headings. The buttons below them go in row 1, and each column is
            // half the width.
            combatSkillEnduranceGrid.Children.Add(new Label { Text = "COMBAT SKILL", FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center }, 0, 0);
            combatSkillEnduranceGrid.Children.Add(new Label { Text = "ENDURANCE", FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center }, 1, 0);

            var csBtn = new ButtonWithPadding
            {
                Text = cha.CombatSkillCurrent.ToString(),
                FontSize = 40,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };
            csBtn.Clicked += CombatSkillButton_Clicked;

            combatSkillEnduranceGrid.Children.Add(csBtn, 0, 1);

            // Shows current Endurance over base Endurance, for example "18/25".
            var enduranceBtn = new ButtonWithPadding
            {
                Text = cha.EnduranceCurrent + "/" + cha.EnduranceBaseCurrent,
                FontSize = 40,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };
            enduranceBtn.Clicked += EnduranceButton_Clicked;

            combatSkillEnduranceGrid.Children.Add(enduranceBtn, 1, 1);

            mainLayout.Children.Add(combatSkillEnduranceGrid);

            /* DISCIPLINES */
            mainLayout.Children.Add(new Label
            {
                Text = "DISCIPLINES - " + EnumUtils.StringValueOf(cha.KaiMasteryLevel),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
            });
            ListView disciplines = new ListView();
            disciplines.ItemSelected += Disciplines_ItemSelected;
            // The discipline names are turned into display strings first, so that the lost
            // discipline can be found by its display string.
            List<string> disciplinesStringLst = EnumUtils.StringValuesOfDisciplines(cha.Disciplines);
            if (cha.LostDiscipline != null)
            {
                string lostDiscipline = EnumUtils.StringValueOf(cha.LostDiscipline);
                int toBeChangedDisciplineIndex = disciplinesStringLst.IndexOf(lostDiscipline);
                // The forfeited discipline stays in the list, in the same place, with a marker:
                // "Mindshield" becomes "Mindshield (Forfeited)".
                disciplinesStringLst[toBeChangedDisciplineIndex] = lostDiscipline + " (Forfeited)";
            }
            disciplines.ItemsSource = disciplinesStringLst;
            disciplines.VerticalOptions = LayoutOptions.Fill;
            mainLayout.Children.Add(disciplines);

            /* MASTERED WEAPONS */
            if (cha.HasActiveDiscipline(Disciplines.GrandWeaponmastery))
            {
                // This heading and its list are added only when Grand Weaponmastery is active.
                mainLayout.Children.Add(new Label
                {
                    Text = "MASTERED WEAPONS",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                });
                ListView weaponsMastered = new ListView();
                weaponsMastered.ItemsSource = EnumUtils.StringValuesOfWeaponTypes(cha.MasteredWeapons);
                weaponsMastered.ItemSelected += WeaponsMastered_ItemSelected;
                weaponsMastered.VerticalOptions = LayoutOptions.Fill;
                mainLayout.Children.Add(weaponsMastered);
            }

            // The layout is assigned once, after all the children have been added.
            Content = mainLayout;
        }

        /// <summary>
        /// The button is disabled while the alert is open, so repeated taps cannot open another
        /// one, and it is enabled again once the alert is dismissed.
        /// </summary>
        private async void CombatSkillButton_Clicked(object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            button.IsEnabled = false;
            await DisplayAlert("CS modifiers", cha.ModifiersStringList("CS"), "Return");
            button.IsEnabled = true;
        }

        private async void EnduranceButton_Clicked(object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            button.IsEnabled = false;
            // The "EP" key selects the Endurance modifiers, just as "CS" selects the Combat Skill
            // ones in the handler above.
            await DisplayAlert("EP modifiers", cha.ModifiersStringList("EP"), "Return");
            button.IsEnabled = true;
        }

        /// <summary>
        /// The selection is cleared right away, so the list only displays items and no row stays
        /// highlighted.
        /// </summary>
        private void WeaponsMastered_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void Disciplines_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }

}
