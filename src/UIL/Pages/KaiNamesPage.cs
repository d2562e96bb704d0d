/*
 * Shows a scrollable page with a title and a two-column table. One column lists every Kai name
 * prefix and the other every suffix. Each list is a single label whose text comes from
 * KaiNamesHelper for the matching enum type.
 */
using LoneWolf.Droid.Helpers;
using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Pages
{
    public class KaiNamesPage : ContentPage
    {
        /// <summary>
        /// Held in a field because CreateKaiNamesLayout adds its children here. The constructor has
        /// to assign it before calling that method.
        /// </summary>
        private readonly StackLayout _mainLayout;

        public KaiNamesPage()
        {
            Title = " Kai Names";
            Padding = new Thickness(20);
            var scrollView = new ScrollView
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent
            };
            _mainLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 15 };
            CreateKaiNamesLayout();
            scrollView.Content = _mainLayout;
            Content = scrollView;
        }

        private void CreateKaiNamesLayout()
        {
            _mainLayout.Children.Add(new Label
            {
                Text = "Kai Names",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35,
                FontAttributes = FontAttributes.Bold
            });

            // Table
            var table = new Grid();

            // Row and column definitions
            table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Two auto-height rows: the column headings first, then the name lists. Each grows to
            // fit its text.
            table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The two equal star columns split the width evenly between prefixes and suffixes.
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Content creation
            table.Children.Add(new Label
            {
                Text = "Kai name prefix",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            }, 0, 0);
            table.Children.Add(new Label
            {
                Text = "Kai name suffix",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);
            // All prefixes go into a single label, so the helper's formatting of the joined names
            // decides how the list wraps and lines up with the suffix column.
            table.Children.Add(new Label
            {
                Text = KaiNamesHelper.GetAllKaiNames(typeof(KaiNamePrefix)),
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            }, 0, 1);
            table.Children.Add(new Label
            {
                Text = KaiNamesHelper.GetAllKaiNames(typeof(KaiNameSuffix)),
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 1);

            // The table is added after the title label, so it appears below it in the vertical
            // stack.
            _mainLayout.Children.Add(table);
        }
    }
}
