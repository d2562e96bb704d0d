/*
 * Presents a riddle as a modal page whose numeric answer, when correct, sends the underlying
 * section page to the section with that number. The constructor builds a scrolling column with
 * reference buttons (map, Kai weapons, levels, names, and a hint only when one is given), the
 * riddle text, an optional countdown and an answer entry. The entry filters input to at most three
 * characters and values no larger than 350. Submitting an answer stops the countdown and closes
 * the page. The countdown ticks once a second through Device.StartTimer, and the shared
 * _timerStatus flag ends it once an answer has been submitted.
 */
using System;
using System.Linq;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class RiddlePage : ContentPage
    {
        private readonly SectionPage _sectionPage;
        private readonly int _correctAnswer;
        private readonly string _hint;
        /// <summary>
        /// Seconds left on a timed riddle; it starts at timeLimit and drops by one on each tick.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Created only for timed riddles; OnTimedEvent reads it, and the timer that calls
        /// OnTimedEvent is started only in that same branch.
        /// </summary>
        readonly Label _counterLabel;
        /// <summary>
        /// True while the countdown should run; the answer handler clears it, so the next tick
        /// returns false and the timer stops.
        /// </summary>
        bool _timerStatus;

        public RiddlePage(string riddleText, bool isTimed, int timeLimit, SectionPage sectionPage, int correctAnswer, string hint)
        {
            _correctAnswer = correctAnswer;
            _hint = hint;
            _sectionPage = sectionPage;
            Title = " Riddle";

            // Create padding
            Padding = new Thickness(20, 20, 20, 20);

            StackLayout sl = new StackLayout { Spacing = 15 };

            ScrollView scrollView = new ScrollView
            {
                BackgroundColor = Color.Transparent
            };

            Label captionLabel;
            sl.Children.Add(captionLabel = new Label
            {
                Text = "ANSWER RIDDLE:",
                FontSize = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });

            ButtonWithPadding mapButton = new ButtonWithPadding { Text = "VIEW MAP" };
            mapButton.Clicked += MapButton_Clicked;
            sl.Children.Add(mapButton);

            ButtonWithPadding kaiWeaponsButton = new ButtonWithPadding { Text = "VIEW KAI WEAPONS" };
            kaiWeaponsButton.Clicked += KaiWeapons_Clicked;
            sl.Children.Add(kaiWeaponsButton);

            ButtonWithPadding kaiLevelsButton = new ButtonWithPadding { Text = "VIEW KAI LEVELS" };
            kaiLevelsButton.Clicked += KaiLevels_Clicked;
            sl.Children.Add(kaiLevelsButton);

            ButtonWithPadding kaiNamesButton = new ButtonWithPadding { Text = "VIEW KAI NAMES" };
            kaiNamesButton.Clicked += KaiNames_Clicked;
            sl.Children.Add(kaiNamesButton);

            // An empty or null hint leaves the hint button out entirely.
            if (!string.IsNullOrEmpty(_hint))
            {
                ButtonWithPadding hintButton = new ButtonWithPadding { Text = "VIEW HINT" };
                hintButton.Clicked += HintButtonOnClicked;
                sl.Children.Add(hintButton);
            }

            Label infoLabel;
            sl.Children.Add(infoLabel = new Label
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = "* Note that the number of disciplines in riddles is lower than your actual number of disciplines. That is because the riddles are based on the old version of the books in which your character started with 4 disciplines instead of 5."
            });

            Label riddleLabel;
            sl.Children.Add(riddleLabel = new Label
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = riddleText
            });

            if (isTimed)
            {
                _counter = timeLimit;
                var counterStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                counterStack.Children.Add(new Label { Text = "Time remaining: ", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 20, FontAttributes = FontAttributes.Bold });
                _counterLabel = new Label { Text = _counter.ToString(), HorizontalOptions = LayoutOptions.End, FontSize = 20, FontAttributes = FontAttributes.Bold };
                counterStack.Children.Add(_counterLabel);
                sl.Children.Add(counterStack);

                _timerStatus = true;
                // The callback's bool return value decides whether Device.StartTimer fires again;
                // the first tick comes one second after construction.
                Device.StartTimer(new TimeSpan(0, 0, 1), OnTimedEvent);
            }

            StackLayout stackEntry = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackEntry.Children.Add(new Label { Text = "Your answer: ", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 20, FontAttributes = FontAttributes.Bold });
            Entry entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            entry.TextChanged += OnTextChanged;
            entry.Completed += SectionEntry_Completed;
            stackEntry.Children.Add(entry);
            sl.Children.Add(stackEntry);

            scrollView.Content = sl;
            Content = scrollView;
        }

        private void HintButtonOnClicked(object sender, EventArgs e)
        {
            DisplayAlert("Hint", _hint, "Return");
        }

        private bool OnTimedEvent()
        {
            _counter--;
            _counterLabel.Text = _counter.ToString();
            // With a time limit of 5, the fifth tick reaches 0 and closes the page, with the map or
            // Kai pages opened on top of it; the _timerStatus check avoids a second pop after an
            // answer already closed it.
            if (_timerStatus && _counter == 0)
            {
                while (Navigation.ModalStack.Contains(this))
                {
                    Navigation.PopModalAsync();
                }
                return false;
            }

            // Returning the flag keeps ticking until an answer clears it; that final tick still
            // lowers the shown count by one.
            return _timerStatus;
        }

        /// <summary>
        /// Any submission stops the countdown and closes the riddle, but only an exact text match
        /// also reloads the section page: answer 142 loads sect142.htm, while 042 does not match
        /// 42.
        /// </summary>
        private void SectionEntry_Completed(object sender, EventArgs e)
        {
            _timerStatus = false;
            var entry = sender as Entry;
            if (entry.Text == _correctAnswer.ToString())
            {
                Navigation.PopModalAsync();
                _sectionPage.ReloadPage("sect" + entry.Text + ".htm", false);
            }
            else
            {
                Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Keeps the entry to at most three characters and a value of at most 350 by dropping the
        /// last character whenever a rule fails. Typing 351 leaves 35, typing 12a leaves 12, and an
        /// empty box is allowed.
        /// </summary>
        static void OnTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            var val = entry.Text;

            if (val.Length > 3)
            {
                val = val.Remove(val.Length - 1);
                // Setting Text raises TextChanged again, so the remaining checks also run on the
                // trimmed value.
                entry.Text = val;
            }

            var intValue = 0;
            if (val.Length != 0 && !int.TryParse(val, out intValue))
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
            else
            {
                // intValue stays 0 for an empty box, so this check only trims parsed numbers.
                if (intValue > 350)
                {
                    val = val.Remove(val.Length - 1);
                    entry.Text = val;
                }
            }
        }

        /// <summary>
        /// Opens the current book's map.png, located through ProfileManager, in a pinch-to-zoom
        /// container on a new modal page stacked over the riddle; the countdown keeps running
        /// underneath it.
        /// </summary>
        private void MapButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            var mapImage = new Image();
            var mapPath = ProfileManager.GetFilePath(_sectionPage.Character.CurrentBook, "map.png");
            mapImage.Source = mapPath;
            var imageContainer = new PinchToZoomContainer
            {
                Content = mapImage,
            };
            Navigation.PushModalAsync(new ContentPage
            {
                Title = "Map",
                Content = imageContainer
            });

            button.IsEnabled = true;
        }

        /// <summary>
        /// Stacks the Kai levels reference as another modal page above the riddle, while the timer
        /// continues.
        /// </summary>
        private void KaiLevels_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            Navigation.PushModalAsync(new KaiLevelsPage());
            button.IsEnabled = true;
        }

        /// <summary>
        /// Same pattern as the levels button, pushing the Kai names page above the riddle.
        /// </summary>
        private void KaiNames_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            Navigation.PushModalAsync(new KaiNamesPage());
            button.IsEnabled = true;
        }

        /// <summary>
        /// Lists each Kai weapon as its name, weapon type and bracketed description in an action
        /// sheet with only an OK button, and the selection is not used.
        /// </summary>
        private void KaiWeapons_Clicked(object sender, EventArgs e)
        {
            var kaiWeapons = EquipmentHelper.GetKaiWeapons();
            DisplayActionSheet("Kai Weapon Descriptions", "OK", null,
                kaiWeapons.Select(it => $"{it.Name} {it.WeaponType} ({it.Description})").ToArray());

        }

        /// <summary>
        /// With back trapped, the riddle closes only through a submitted answer or the countdown
        /// reaching zero.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Trap hardware back button and do nothing.
            return true;
        }
    }
}
