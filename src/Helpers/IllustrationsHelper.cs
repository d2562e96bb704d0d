/*
 * Turns an illustration node from book HTML into a fitted Image, with its file path taken from
 * ProfileManager, and makes it tappable. A tap pushes a new page on the main page's navigation
 * stack that shows the same file inside a PinchToZoomContainer.
 */
using HtmlAgilityPack;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using Xamarin.Forms;

namespace Helpers
{
    public static class IllustrationsHelper
    {
        public static Image GetIllustrationImage(HtmlNode illustrationNode, Character character)
        {
            Image image = new Image
            {
                Aspect = Aspect.AspectFit
            };

            // Book 0 is resolved as book 1, so CurrentBook 0 uses book 1 and CurrentBook 3 uses
            // book 3. The node must carry a src attribute.
            string imagePath =
                ProfileManager.GetFilePath(character.CurrentBook == 0 ? 1 : character.CurrentBook, illustrationNode.Attributes["src"].Value);
            image.Source = imagePath;
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            image.GestureRecognizers.Add(tapGesture);
            tapGesture.Tapped += (s, e) =>
            {                
                Image detailImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    Source = imagePath
                };
                
                PinchToZoomContainer pinchContainer = new PinchToZoomContainer()
                {
                    Content = detailImage
                };

                Application.Current.MainPage.Navigation.PushAsync(new ContentPage
                {
                    Content = pinchContainer,
                    Title = "Illustration"
                });
            };
            return image;
        }
    }
}
