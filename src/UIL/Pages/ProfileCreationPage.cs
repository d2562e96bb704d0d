/*
 * Builds a screen where the user picks or generates a name, then creates a stored character and
 * switches the app to book selection. The constructor clears the app's current character and id,
 * then fills a stack inside a scroll view with the name controls. Typing, or a generated name
 * written into the entry, passes through NameEntry_TextChanged, which limits the text, enables
 * NEXT and records _profileName. NEXT trims that name, rejects duplicates with an alert, and
 * otherwise inserts the character, makes it current, saves a checkpoint and replaces the main
 * page.
 */
using System;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Helpers;
using LoneWolf.Droid.Helpers;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class ProfileCreationPage : ContentPage
    {
        private readonly ScrollView _mainScrollView;
        private readonly StackLayout _mainLayout;
        private Button _nameNextButton;
        private string _profileName;
        private Entry _nameEntry;

        public ProfileCreationPage()
        {
            // Starts the page with no active profile; both values are set again only once NEXT
            // succeeds.
            App.CurrentCharacter = null;
            App.CurrentId = 0;

            Title = " Profile creation";
            Padding = new Thickness(20, 20, 20, 20);

            _mainScrollView = new ScrollView
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };

            _mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            CreateNameLayout();

            _mainScrollView.Content = _mainLayout;
            Content = _mainScrollView;
        }

        /// <summary>
        /// Removes every child and jumps back to the top without animation; the scroll task is not
        /// awaited.
        /// </summary>
        private void ClearView()
        {
            _mainLayout.Children.Clear();
            _mainScrollView.ScrollToAsync(0, 0, false);
        }

        private void CreateNameLayout()
        {
            // Clearing first means a repeated call replaces the name controls instead of appending
            // a second set.
            ClearView();

            _mainLayout.Children.Add(new Label
            {
                Text = "Your Kai Name",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });

            _mainLayout.Children.Add(new Label
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text =
                    "It has long been the tradition of your élite warrior caste to bestow a new name upon each young novice when they complete their first year’s training at the Kai Monastery. Kai names are chosen by senior Kai Masters with the aim of reflecting the individual strengths and qualities of each novice."
            });

            var kaiNamesButton = new ButtonWithPadding
            {
                Text = "VIEW KAI NAMES"
            };
            kaiNamesButton.Clicked += KaiNamesButtonOnClicked;
            _mainLayout.Children.Add(kaiNamesButton);

            var generateButton = new ButtonWithPadding
            {
                Text = "GENERATE A KAI NAME"
            };
            generateButton.Clicked += GenerateNameButtonOnClicked;
            _mainLayout.Children.Add(generateButton);

            _nameEntry = new Entry {HorizontalOptions = LayoutOptions.FillAndExpand};
            _nameEntry.TextChanged += NameEntry_TextChanged;
            _mainLayout.Children.Add(_nameEntry);

            // NEXT starts disabled and is enabled only by NameEntry_TextChanged once the entry
            // holds non-whitespace text.
            _nameNextButton = new ButtonWithPadding
            {
                Text = "NEXT",
                IsEnabled = false
            };
            _nameNextButton.Clicked += NameNextButton_Clicked;
            _mainLayout.Children.Add(_nameNextButton);
        }

        /// <summary>
        /// The button stays disabled across both awaited random numbers, so repeated taps cannot
        /// start overlapping generations; writing the result into the entry raises TextChanged,
        /// which updates NEXT and _profileName.
        /// </summary>
        private async void GenerateNameButtonOnClicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var firstNumber = await RandomNumberHelper.GetRandomNumber();
            var secondNumber = await RandomNumberHelper.GetRandomNumber();

            var kaiName = KaiNamesHelper.GetKaiName(firstNumber, secondNumber);

            _nameEntry.Text = kaiName;

            button.IsEnabled = true;
        }

        private async void KaiNamesButtonOnClicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            // The button is re-enabled once the push completes, not when the user comes back from
            // the names page.
            await Navigation.PushAsync(new KaiNamesPage());

            button.IsEnabled = true;
        }

        private void NameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var newStr = e.NewTextValue;

            var entry = sender as Entry;
            var text = entry.Text;

            // Only one character is removed per event, but setting entry.Text raises the event
            // again, so a pasted 17-character name is cut to 16 and then 15 by nested calls; a
            // trailing "__" loses both underscores the same way.
            if (text.Length > 15 || text.EndsWith("_"))
            {
                text = text.Remove(text.Length - 1);
                entry.Text = text;
            }

            // Uses the event's new value rather than the trimmed text, so the button state may
            // briefly reflect the untrimmed input until the re-raised event corrects it.
            // Whitespace-only input leaves NEXT disabled, since Trim would save an empty name.
            _nameNextButton.IsEnabled = !string.IsNullOrWhiteSpace(newStr);

            // Stores the raw new value; the re-raised event stores the trimmed one afterwards.
            _profileName = e.NewTextValue;
        }

        private void NameNextButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            // Trimming keeps outer spaces out of both the duplicate check and the stored name, so
            // " Silent Wolf " is checked and saved as "Silent Wolf".
            var name = _profileName.Trim();

            if (DataManager.CharacterNameExists(name))
            {
                // The alert is not awaited; the button is re-enabled so the user can edit the name
                // and try again.
                DisplayAlert("Name not available", "Profile with this name already exists, please pick a different name", "OK");
                button.IsEnabled = true;
                return;
            }

            var character = new Character(name);
            DataManager.InsertCharacter(character);

            App.CurrentCharacter = character;
            // The id is read from the character only after InsertCharacter has run.
            App.CurrentId = character.Id;

            ProfileManager.CreateCheckpoint(character, character.CurrentSection);

            var navPage = new NavigationPage(new BookSelectionPage(true));
            navPage.BarTextColor = Color.White;
            // Replacing MainPage instead of pushing drops this page's navigation stack, so Back
            // cannot return to profile creation.
            Application.Current.MainPage = navPage;
        }
    }
}
