/*
 * Shows a modal page where the player accepts a license and then downloads one book as a zip over
 * HTTP, showing progress and saving the bytes through a platform save service. The caller passes
 * in a TaskCompletionSource, and the page completes it with true when the download finishes (on
 * success or on error) or when the user backs out before starting, so the caller's await resumes
 * then. The license switch enables or disables the download button. Once the download begins, the
 * switch is locked and DownloadStarted makes the back button show a notice instead of closing the
 * page.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class BookDownloadPage : ContentPage
    {
        private Switch LicenseSwitch { get; set; }
        private Button DownloadButton { get; set; }
        private StackLayout MainLayout { get; set; }

        private BookInfo BookToDownload { get; set; }
        /// <summary>
        /// Completion source owned by the caller; it is completed with true on the
        /// finished-download path and on the early back path, and SetResult throws if called a
        /// second time.
        /// </summary>
        private TaskCompletionSource<bool> Tcs { get; set; }
        /// <summary>
        /// Set just before the request begins; from then on OnBackButtonPressed refuses to close
        /// the page.
        /// </summary>
        private bool DownloadStarted { get; set; }

        public BookDownloadPage(BookInfo bookInfo, TaskCompletionSource<bool> tcs)
        {
            Title = " Book download";
            Padding = new Thickness(20, 20, 20, 20);
            Tcs = tcs;
            BookToDownload = bookInfo;

            //---------------  Create layout  -----------------
            ScrollView mainScroll = new ScrollView { BackgroundColor = Color.Transparent };

            MainLayout = new StackLayout
            {
                Spacing = 15
            };

            var bookLabel = new Label
            {
                Text = string.Format("Download book {0}", bookInfo.Number),
                FontSize = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            MainLayout.Children.Add(bookLabel);

            // Must run after MainLayout exists, since it appends the license row and the buttons
            // below the title label.
            CreateBookDownloadLayout();

            mainScroll.Content = MainLayout;
            Content = mainScroll;
        }

        /// <summary>
        /// Builds the license row, the license-text button and the download button, and wires their
        /// handlers; the download button starts disabled until the switch is on.
        /// </summary>
        private void CreateBookDownloadLayout()
        {
            Grid licenseGrid = new Grid();
            licenseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths of 3 and 1 give the label three quarters of the row and the switch one
            // quarter.
            licenseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            licenseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            LicenseSwitch = new Switch
            {
                IsToggled = false
            };
            LicenseSwitch.Toggled += LicenseSwitch_Toggled;
            Label switchLabel = new Label
            {
                Text = "I agree to the Project Aon license terms",
                FontSize = 16
            };
            licenseGrid.Children.Add(switchLabel, 0, 0);
            licenseGrid.Children.Add(LicenseSwitch, 1, 0);

            MainLayout.Children.Add(licenseGrid);

            ButtonWithPadding licenseButton = new ButtonWithPadding { Text = "LICENSE TEXT", IsEnabled = true };
            licenseButton.Clicked += LicenseButton_Clicked;

            MainLayout.Children.Add(licenseButton);

            DownloadButton = new ButtonWithPadding
            {
                Text = "DOWNLOAD",
                IsEnabled = false
            };
            DownloadButton.Clicked += DownloadButton_Clicked;

            MainLayout.Children.Add(DownloadButton);
        }

        private void DownloadButton_Clicked(object sender, EventArgs eventArgs)
        {
            // Disabled at once so a second tap cannot start a second WebClient request.
            DownloadButton.IsEnabled = false;

            ProgressBar progressBar = new ProgressBar
            {
                HeightRequest = 20
            };
            MainLayout.Children.Add(progressBar);

            Label progressLabel = new Label
            {
                Text = "Downloading - 0%",
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            MainLayout.Children.Add(progressLabel);

            WebClient client = new WebClient();

            client.DownloadProgressChanged += (object s, DownloadProgressChangedEventArgs e) =>
            {
                // ProgressPercentage runs from 0 to 100; dividing by 100.0 maps it onto the
                // ProgressBar range of 0 to 1, e.g. 45 becomes 0.45.
                progressBar.Progress = e.ProgressPercentage / (double)100;
                progressLabel.Text = string.Format("Downloading - {0}%", e.ProgressPercentage);
            };

            client.DownloadDataCompleted += async (object s, DownloadDataCompletedEventArgs e) =>
            {
                // On error only an alert is shown, then control falls through to complete Tcs and
                // close the page like the success path.
                if (e.Error != null)
                {
                    await DisplayAlert("Error", "There was an error while downloading the book. Please check your internet connection.", "OK");
                }
                else
                {
                    Label unpackingLabel = new Label
                    {
                        Text = "Unpacking...",
                        FontSize = 17,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    };
                    MainLayout.Children.Add(unpackingLabel);

                    var fileBytes = e.Result;

                    // Saves under the book's folder name plus ".zip" together with the book
                    // number; a false return is reported as a storage problem.
                    bool saveResult = DependencyService.Get<ISaveAndLoad>().SaveBinary(fileBytes, BookToDownload.FolderName + ".zip", BookToDownload.Number);

                    if (saveResult)
                    {
                        await DisplayAlert("Success", "The book is now ready to play.", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "There was an error while saving the book to the device. Plase check that you have enough free space.", "OK");
                    }
                }

                // Reached on every outcome, so the awaiting DownloadBook caller in
                // BookSelectionPage always resumes and can rebind its button.
                Tcs.SetResult(true);
                await Navigation.PopModalAsync();
            };

            // new Uri throws if DownloadUrl is not a valid absolute URI, and this happens before
            // DownloadStarted is set.
            Uri downloadUrl = new Uri(BookToDownload.DownloadUrl);
            DownloadStarted = true;
            LicenseSwitch.IsEnabled = false;
            client.DownloadDataAsync(downloadUrl);
        }

        /// <summary>
        /// Disables the button while the license page is pushed so a double tap cannot push it
        /// twice; it is re-enabled once the push completes.
        /// </summary>
        private async void LicenseButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;
            await Navigation.PushModalAsync(new LicenseTextPage());
            button.IsEnabled = true;
        }

        private void LicenseSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Toggling off disables the download button again.
            DownloadButton.IsEnabled = LicenseSwitch.IsToggled;
        }

        /// <summary>
        /// Returns true in both cases, so the default back action never runs; before a download the
        /// page completes Tcs and pops itself, during one it only shows a notice.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!DownloadStarted)
            {
                Tcs.SetResult(true);
                Navigation.PopModalAsync();
                return true;
            }

            DisplayAlert("Info", "Please wait until the book is downloaded.", "OK");
            return true;
        }
    }
}
