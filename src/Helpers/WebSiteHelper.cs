/*
 * Opens a URL through Device.OpenUri. The Uri constructor throws on null or malformed text.
 */
using System;
using Xamarin.Forms;

namespace LoneWolf.Droid.Helpers
{
    public static class WebSiteHelper
    {
        public static void OpenWebSite(string url)
        {
            Device.OpenUri(new Uri(url));
        }
    }
}
