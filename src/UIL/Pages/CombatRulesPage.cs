/*
 * Shows a scrollable summary of the combat and evasion rules and a button that opens the combat
 * results table image. The constructor builds the ScrollView and StackLayout, fills the layout
 * through CreateRulesLayout, then sets the scroll view as the page content. Clicking the button
 * pushes a new page that holds the embedded image inside a pinch-to-zoom container, using the
 * resource name from GetCombatResultsPath.
 */
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using System;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class CombatRulesPage : ContentPage
    {
        /// <summary>
        /// Outer scroll container; its content is set only after MainLayout has been filled.
        /// </summary>
        private ScrollView MainScrollView;
        /// <summary>
        /// Vertical stack that CreateRulesLayout appends the rule labels and the table button to,
        /// in display order.
        /// </summary>
        private StackLayout MainLayout;

        public CombatRulesPage()
        {
            Title = " Combat rules";
            Padding = new Thickness(20, 20, 20, 20);

            MainScrollView = new ScrollView()
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };

            MainLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MainLayout.Spacing = 15;

            // Must run after MainLayout is created, because CreateRulesLayout adds straight into
            // it.
            CreateRulesLayout();
            MainScrollView.Content = MainLayout;

            base.Content = MainScrollView;
        }

        private void CreateRulesLayout()
        {
            MainLayout.Children.Add(new Label() { Text = "Combat Rules Summary", HorizontalOptions = LayoutOptions.CenterAndExpand, FontSize = 35, FontAttributes = FontAttributes.Bold });
            MainLayout.Children.Add(new Label()
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = "1. Add your COMBAT SKILL to any bonus points given to you by your Kai Weapon, Special Items, or Grand Master Disciplines. " +
                "\n2. Subtract the COMBAT SKILL of your enemy from this total. This number = Combat Ratio. " +
                "\n3. Pick a number from the Random Number Table. " +
                "\n4. Turn to the Combat Results Table. " +
                "\n5. Find your Combat Ratio along the top of the chart and cross-reference to the random number you have picked. (E indicates loss of ENDURANCE points to Enemy. GM indicates loss of ENDURANCE points to yourself.) " +
                "\n6. Continue the combat from Stage 3 until one character is dead. This is when the ENDURANCE points of either character falls to 0 or below. \n"
            });

            var combatResultsButton = new ButtonWithPadding() { Text = "COMBAT RESULTS TABLE" };
            combatResultsButton.Clicked += CombatResultsButton_Clicked;
            MainLayout.Children.Add(combatResultsButton);

            MainLayout.Children.Add(new Label() { Text = "To Evade Combat", HorizontalOptions = LayoutOptions.CenterAndExpand, FontSize = 22, FontAttributes = FontAttributes.Bold });
            MainLayout.Children.Add(new Label()
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = "1. You may only do this when the text of the adventure offers you the opportunity. " +
                "\n2. You undertake one round of combat in the usual way. All points lost by the enemy are ignored; only you lose the ENDURANCE points. " +
                "\n3. If the book offers the chance of taking evasive action in place of combat, it can be taken in the first or any subsequent round (unless specifically stated otherwise). \n"
            });
        }

        private async void CombatResultsButton_Clicked(object sender, EventArgs e)
        {
            // The button is disabled while the table page is being pushed so repeated taps cannot
            // stack several copies; it is enabled again once PushAsync completes.
            var button = sender as Button;
            button.IsEnabled = false;

            var image = new Image();
            string resource = GetCombatResultsPath();
            // The image is loaded from a resource embedded in the app assembly, so the name must
            // match the manifest resource name exactly.
            image.Source = ImageSource.FromResource(resource);

            var imageContainer = new PinchToZoomContainer()
            {
                Content = image
            };

            await Navigation.PushAsync(new ContentPage() { Content = imageContainer, Title = "Combat results table" });
            button.IsEnabled = true;
        }

        /// <summary>
        /// Public and static so other code can get the same embedded image name without a page
        /// instance; the name is a dotted prefix joined to the file name.
        /// </summary>
        public static string GetCombatResultsPath()
        {
            return "LoneWolf.Droid." + "Files.crtall.png";
        }
    }
}
