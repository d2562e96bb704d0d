/*
 * Lists every book in App.BookInfos as a button for the current character and handles a tap
 * according to the button's type: download, continue, start new, or restart a finished book.
 * Downloads go through DownloadBook, which pushes BookDownloadPage modally and returns the task
 * that page completes, so the click handler can await it and then rebind the button. Starting or
 * restarting a book ends in ProfileManager.LoadCheckpoint, preceded by deleting the save when
 * App.IsSaveAllowed. The page also offers a stats view and profile deletion, and for a newly
 * created character the back button returns to profile selection instead of popping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class BookSelectionPage : ContentPage
    {
        /// <summary>
        /// Snapshot of App.CurrentCharacter taken in the constructor and given to every book
        /// button.
        /// </summary>
        private Character CurrentCharacter { get; }
        private bool NewCharacterCreated { get; }
        /// <summary>
        /// Kept so StartBookFromScratch can inspect the buttons' colors to tell whether any book is
        /// already started.
        /// </summary>
        private List<SelectBookButton> SelectBookButtons { get; }

        /// <summary>
        /// newCharacterCreated only changes back-button behavior.
        /// </summary>
        public BookSelectionPage(bool newCharacterCreated = false)
        {
            CurrentCharacter = App.CurrentCharacter;
            NewCharacterCreated = newCharacterCreated;
            SelectBookButtons = new List<SelectBookButton>();

            //---------------  Create layout  -----------------
            Title = " Book selection";
            Padding = new Thickness(20, 20, 20, 20);
            StackLayout mainLayout = new StackLayout
            {
                Spacing = 15
            };

            var viewStatsButton = new ButtonWithPadding
            {
                Text = "VIEW STATS",
                BackgroundColor = Color.Gray
            };

            viewStatsButton.Clicked += (sender, e) =>
            {
                Navigation.PushAsync(new StatsOverviewPage());
            };

            mainLayout.Children.Add(viewStatsButton);

            var bookLabel = new Label
            {
                Text = "Please select a book:",
                FontSize = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            mainLayout.Children.Add(bookLabel);

            //create scrollview
            ScrollView mainScroll = new ScrollView { BackgroundColor = Color.Transparent };

            // One button per entry in App.BookInfos, in that order, all sharing the same click
            // handler.
            foreach (var book in App.BookInfos)
            {
                SelectBookButton selectBook = new SelectBookButton(CurrentCharacter, book);
                selectBook.Clicked += LoadBookButton_Clicked;
                SelectBookButtons.Add(selectBook);
                mainLayout.Children.Add(selectBook);
            }

            var deleteProfileButon = new ButtonWithPadding
            {
                Text = "DELETE PROFILE",
                BackgroundColor = Color.Red
            };

            deleteProfileButon.Clicked += DeleteProfileButton_Clicked;

            mainLayout.Children.Add(deleteProfileButon);

            mainScroll.Content = mainLayout;
            Content = mainScroll;
        }

        /// <summary>
        /// Pushes the download page modally without awaiting the push and returns a task that
        /// completes only when that page calls SetResult, not when the push finishes.
        /// </summary>
        public Task<bool> DownloadBook(BookInfo bookInfo)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            Navigation.PushModalAsync(new BookDownloadPage(bookInfo, tcs));
            return tcs.Task;
        }

        private async void LoadBookButton_Clicked(object sender, EventArgs e)
        {
            SelectBookButton selectedBookButton = (SelectBookButton) sender;
            // Stays disabled through any awaited dialog or download and is re-enabled at the end
            // of the handler.
            selectedBookButton.IsEnabled = false;

            // Reads the book number from the text before the first '-'; e.g. "3 - ..." gives "3 ",
            // which int.Parse accepts because surrounding whitespace is allowed.
            int selectedBookNumber = int.Parse(selectedBookButton.Text.Split('-')[0]);

            //if ready for download, prompt to start
            if (selectedBookButton.ButtonType == SelectBookButtonTypes.ReadyForDownload)
            {
                await DownloadBook(selectedBookButton.SelectedBookInfo);
                // Rebinding after the await lets the button reflect whether the book is now on the
                // device.
                selectedBookButton.ReBind();
            }
            //if this is the current book, continue it or offer continue/start from scratch after a completed previous book
            else if (selectedBookButton.ButtonType == SelectBookButtonTypes.Current)
            {
                // A CurrentSection of 0 goes through a checkpoint; any other value resumes
                // directly at that section.
                if (CurrentCharacter.CurrentSection == 0)
                {
                    // For book 4 this checks whether book 3 is completed; only then is the player
                    // offered a choice, and picking Return loads nothing.
                    if (CurrentCharacter.CompletedBooksList.Contains(selectedBookNumber - 1))
                    {
                        string[] actions = { "Continue the series", "Start from scratch" };
                        var action = await DisplayActionSheet("Choose", "Return", null, actions);
                        if (action == "Start from scratch")
                        {
                            StartBookFromScratch(selectedBookNumber);
                        }
                        else if (action == "Continue the series")
                        {
                            ProfileManager.LoadCheckpoint(CurrentCharacter, selectedBookNumber);
                        }
                    }
                    else
                    {
                        ProfileManager.LoadCheckpoint(CurrentCharacter, selectedBookNumber);
                    }
                }
                else
                {
                    // Replaces the main page with a new navigation stack rooted at the section
                    // page, so back does not return here.
                    NavigationPage navPage = new NavigationPage(new SectionPage(CurrentCharacter.CurrentSection));
                    navPage.BarTextColor = Color.White;
                    Application.Current.MainPage = navPage;
                }
            }
            //if this a new book to start, start it from scratch
            else if (selectedBookButton.ButtonType == SelectBookButtonTypes.New)
            {
                StartBookFromScratch(selectedBookNumber);
            }
            //if this is a book already finished, allow start from scratch or restart from character creation or section 1
            else
            {
                string[] actions = { "Start from scratch", "Restart from character creation" , "Restart from section 1" };
                var action = await DisplayActionSheet("Restart", "Return", null, actions);
                if (action == "Start from scratch")
                {
                    StartBookFromScratch(selectedBookNumber);
                }
                else if (action == "Restart from character creation" || action == "Restart from section 1")
                {
                    if (await DisplayAlert("Restart confirmation", "Are you sure you want to restart this book? This will delete all your progress in consecutive books!", "Yes", "No"))
                    {
                        if (App.IsSaveAllowed)
                        {
                            ProfileManager.CheckAndDeleteSave(CurrentCharacter);
                        }
                        // The third argument is 0 for restarting at character creation and 1 for
                        // restarting at section 1.
                        ProfileManager.LoadCheckpoint(CurrentCharacter, selectedBookNumber, action == "Restart from character creation" ? 0 : 1);
                    }
                }
            }

            selectedBookButton.IsEnabled = true;
        }

        /// <summary>
        /// Because it is async void, callers cannot await it, and their following code runs as soon
        /// as the first dialog is shown.
        /// </summary>
        private async void StartBookFromScratch(int selectedBookNumber)
        {
            bool confirmed = true;
            //if any book is already started, ask for confirmation
            if (SelectBookButtons.Exists((sbb) => sbb.BackgroundColor == Color.Green))
            {
                confirmed = await DisplayAlert("Start from scratch", "Are you sure you want to start this book from scratch? This will delete all your progress in other books!", "Yes", "No");
            }
            if (confirmed)
            {
                if (App.IsSaveAllowed)
                {
                    ProfileManager.CheckAndDeleteSave(CurrentCharacter);
                }
                // Unlike the restart path, the book number goes in the fourth argument, with zeros
                // for the two before it.
                ProfileManager.LoadCheckpoint(CurrentCharacter, 0, 0, selectedBookNumber);
            }

        }

        /// <summary>
        /// Asks for confirmation, deletes the current profile, then replaces the main page with
        /// profile selection.
        /// </summary>
        private async void DeleteProfileButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            bool deleteProfile = await DisplayAlert("Delete profile", "Are you sure you want to delete this profile? This action will remove all data!", "Yes", "No");
            // Only the cancel path re-enables the button; on confirm the whole page is replaced.
            if (!deleteProfile)
            {
                button.IsEnabled = true;
                return;
            }

            await ProfileManager.DeleteProfile(App.CurrentCharacter);
            NavigationPage navPage = new NavigationPage(new ProfileSelectionPage());
            navPage.BarTextColor = Color.White;
            Application.Current.MainPage = navPage;
        }

        protected override bool OnBackButtonPressed()
        {
            // A newly created character's stack would lead back into creation, so back resets to a
            // fresh profile selection page instead.
            if (NewCharacterCreated)
            {
                NavigationPage navPage = new NavigationPage(new ProfileSelectionPage());
                navPage.BarTextColor = Color.White;
                Application.Current.MainPage = navPage;

                return true;
            }
            else
            {
                // Returning false lets the default back navigation run.
                return false;
            }
        }
    }
}
