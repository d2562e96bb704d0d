/*
 * Wraps a caller's StackLayout in a transparent scroll view with 20-unit padding. The passed
 * layout itself is changed to fill vertically with 15-unit spacing.
 */
using Xamarin.Forms;

namespace LoneWolf.UIL.Pages
{
    public class EmptyScrollPage : ContentPage
    {
        public EmptyScrollPage(StackLayout layout, string title)
        {
            Title = " " + title;
            Padding = new Thickness(20, 20, 20, 20);
            layout.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.Spacing = 15;
            var scrollView = new ScrollView
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent,
                Content = layout
            };
            Content = scrollView;
        }
    }
}
