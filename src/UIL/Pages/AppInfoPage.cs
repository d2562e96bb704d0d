/*
 * Builds an information page as a vertical stack inside a scroll view. It holds headings, text
 * paragraphs in the user's chosen font size and family, and buttons that open external websites
 * through WebSiteHelper. When constructed with showNextButton true it also adds a NEXT button that
 * pushes the profile creation page. The same page can therefore act as a step before a profile is
 * created or as a plain info screen.
 */
using System;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class AppInfoPage : ContentPage
    {
        /// <summary>
        /// Built in the constructor; CreateIntroductionLayout adds every child to MainLayout before
        /// MainLayout is placed in the scroll view.
        /// </summary>
        private ScrollView MainScrollView;
        private StackLayout MainLayout;

        private bool ShowNextButton { get; set; }

        public AppInfoPage(bool showNextButton)
        {
            Title = " App info";
            Padding = new Thickness(20, 20, 20, 20);
            // Must be set before CreateIntroductionLayout runs, because that method reads it to
            // decide whether to add the NEXT button.
            ShowNextButton = showNextButton;

            MainScrollView = new ScrollView
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };

            MainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            MainLayout.Spacing = 15;

            CreateIntroductionLayout();

            MainScrollView.Content = MainLayout;

            Content = MainScrollView;
        }

        private void CreateIntroductionLayout()
        {
            MainLayout.Children.Add(new Label()
            {
                Text = "Lone Wolf shop",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35
            });

            // Font size and family are read once, when the page is built, so a later settings
            // change shows only on a newly created page.
            MainLayout.Children.Add(new Label()
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = $"Please support the production of new books from the world of Magnamund by buying books from the official online shop."
            });

            // Each link button opens its site through WebSiteHelper and stays on this page.
            var visitStoreButton = new ButtonWithPadding
            {
                Text = "VISIT MAGNAMUND E-SHOP",
                IsEnabled = true
            };

            visitStoreButton.Clicked += (sender, e) =>
            {
                WebSiteHelper.OpenWebSite("https://magnamund.com");
            };

            MainLayout.Children.Add(visitStoreButton);

            MainLayout.Children.Add(new Label()
            {
                Text = "App info",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35
            });
            MainLayout.Children.Add(new Label()
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = $"This app serves as a game tracker for John Dever's Lone Wolf – New Order series. It tracks your stats, equipment, takes care of random number generation and all other in-game events, so that you don't have to use paper and pencil. You can create multiple profiles and start the series from any of the books available."
            });

            var visitNewOrderButton = new ButtonWithPadding
            {
                Text = "VISIT NEW ORDER WEBSITE",
                IsEnabled = true,
            };

            visitNewOrderButton.Clicked += (sender, e) =>
            {
                WebSiteHelper.OpenWebSite("http://lonewolf-neworder.com");
            };

            MainLayout.Children.Add(visitNewOrderButton);

            MainLayout.Children.Add(new Label()
            {
                FontSize = App.SectionFontSize,
                FontFamily = App.FontFamily,
                Text = "Joe Dever has most generously offered to allow some of his books to be published on the internet thereafter to be downloaded free-of-charge. This app could not have been made without Project Aon - a volunteer group of fans dedicated to publishing these works online."
            });

            var visitAonButton = new ButtonWithPadding
            {
                Text = "VISIT PROJECT AON WEBSITE",
                IsEnabled = true,
            };

            visitAonButton.Clicked += (sender, e) =>
            {
                WebSiteHelper.OpenWebSite("https://www.projectaon.org");
            };

            MainLayout.Children.Add(visitAonButton);

            // The NEXT button exists only when the page is part of the profile creation flow.
            if (ShowNextButton)
            {
                var nextButton = new ButtonWithPadding
                {
                    Text = "NEXT",
                    IsEnabled = true,
                };

                nextButton.Clicked += NextButtonClicked;
                MainLayout.Children.Add(nextButton);
            }
        }

        /// <summary>
        /// The button stays disabled until the push completes, so a double tap cannot push two
        /// profile creation pages.
        /// </summary>
        private async void NextButtonClicked(System.Object sender, System.EventArgs e)
        {
            var button = sender as Button;
            button.IsEnabled = false;

            // Pushed onto the existing navigation stack, so going back returns to this page.
            await Navigation.PushAsync(new ProfileCreationPage());

            button.IsEnabled = true;
        }
    }
}
