/*
 * Builds a scrolling page that explains the Kai levels. It reads the current book's levels.htm,
 * takes the div whose class contains "maintext", and shows its first h3 as a heading, then a fixed
 * note, each paragraph, and one numbered line per mastery level. The constructor starts this
 * loading without awaiting it, so the labels are added to _mainLayout after the page is already on
 * screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using HtmlAgilityPack;
using LoneWolf.Droid.BL;
using Xamarin.Essentials;
using Xamarin.Forms;
using LoneWolf.Droid.Helpers;
using System.Web;
using LoneWolf.Helpers.Alerts;

namespace LoneWolf.Droid.UIL.Pages
{
    public class KaiLevelsPage : ContentPage
    {
        private readonly StackLayout _mainLayout;

        public KaiLevelsPage()
        {
            Title = " Kai Levels";

            Padding = new Thickness(20, 20, 20, 20);

            var mainScrollView = new ScrollView()
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };

            _mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            CreateKaiLevelsLayout();

            mainScrollView.Content = _mainLayout;

            Content = mainScrollView;
        }

        /// <summary>
        /// Fills _mainLayout from the book's HTML. If the document or the maintext node comes back
        /// null, nothing is added and the page stays empty. The node must contain at least one h3,
        /// because ElementAt(0) is read without a check.
        /// </summary>
        private async void CreateKaiLevelsLayout()
        {
            var mainTextNode = await GetMainText("levels.htm");

            if (mainTextNode == null)
            {
                return;
            }

            var headerText = HttpUtility.HtmlDecode(mainTextNode
                .Descendants("h3").ElementAt(0)
                .InnerText).Trim();

            _mainLayout.Children.Add(
                new Label
                {
                    FontSize = App.SectionFontSize,
                    FontFamily = App.FontFamily,
                    Text = "The last number is the number of disciplines. Note that this number is lower than your actual number of disciplines because the riddles are based on the old version of the books in which your character started with 4 disciplines instead of 5. \n\nThe total number of Grand Master disciplines is 16."
                }
            );

            _mainLayout.Children.Add(
                new Label()
                {
                    Text = headerText,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 35,
                    FontAttributes = FontAttributes.Bold
                }
            );

            foreach (var paragraph in mainTextNode.Descendants("p"))
            {
                _mainLayout.Children.Add(
                    new Label
                    {
                        FontSize = App.SectionFontSize,
                        FontFamily = App.FontFamily,
                        Text = HttpUtility.HtmlDecode(paragraph.InnerText).Trim()
                    }
                );
            }

            // Adds one line per name in KaiMasteryLevels, casting the index to the enum, so the
            // levels are taken to be numbered from zero without gaps. For i = 0 the line reads "1.
            // <level name> - 4": the position, the name, and a discipline count that starts at 4.
            for (int i = 0; i < Enum.GetNames(typeof(KaiMasteryLevels)).Length; i++)
            {
                _mainLayout.Children.Add(
                    new Label
                    {
                        FontSize = App.SectionFontSize,
                        FontFamily = App.FontFamily,
                        Text = $"{i + 1}. {EnumUtils.StringValueOf((KaiMasteryLevels)i)} - {i + 4}"
                    }
                );
            }
        }

        private static async Task<HtmlNode> GetMainText(string fileName)
        {
            // Returns null when GetHtmlDocument gives null. Otherwise First picks the earliest div
            // in document order whose class attribute contains "maintext", and it throws if there
            // is none.
            return (await ProfileManager.GetHtmlDocument(App.CurrentCharacter.CurrentBook, fileName))
                ?.DocumentNode.DescendantsAndSelf().First(x =>
                    x.Name == "div" && x.Attributes["class"] != null &&
                    x.Attributes["class"].Value.Contains("maintext"));
        }
    }
}
