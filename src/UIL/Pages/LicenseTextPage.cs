/*
 * Shows the license text, stored as an embedded resource, in a full-height WebView. It reads the
 * whole resource into a string and passes it to the WebView as inline HTML.
 */
using Xamarin.Forms;
using System.IO;
using System.Reflection;

namespace LoneWolf.Droid.UIL.Pages
{
    public class LicenseTextPage : ContentPage
    {
        private WebView MainWebView { get; set; }

        public LicenseTextPage()
        {
            Title = " License";

            string licenseText;

            var assembly = typeof(LicenseTextPage).GetTypeInfo().Assembly;

            using (var stream = assembly.GetManifestResourceStream(GetLicensePath()))
            using (var resourceContents = new StreamReader(stream))
            {
                licenseText = resourceContents.ReadToEnd();
            }

            MainWebView = new WebView
            {
                Source = new HtmlWebViewSource
                {
                    Html = licenseText
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Device.OnPlatform picks the iOS, Android or Windows Phone value, so only iOS gets 20
            // units of top padding.
            Padding = new Thickness(10, Device.OnPlatform(20, 0, 0), 10, 5);

            Content = MainWebView;
        }

        private string GetLicensePath()
        {
            return "LoneWolf.Droid." + "Files.license.htm";
        }
    }
}
