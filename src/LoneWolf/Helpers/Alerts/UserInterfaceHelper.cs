/*
 * Thin wrappers over the dialogs and root page of Application.Current.MainPage. They let code
 * outside pages show alerts, confirmations and action sheets, or replace the root page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LoneWolf.Helpers.Alerts
{
    public static class UserInterfaceHelper
    {
        public static async Task DisplayAlert(string title, string message, string cancelText)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, cancelText);
        }

        public static async Task<bool> DisplayAlert(string title, string message, string acceptText, string cancelText)
        {
           return await Application.Current.MainPage.DisplayAlert(title, message, acceptText, cancelText);
        }

        public static async Task<string> DisplayActionSheet(string title, string cancelText, string destructionText, string[] buttons)
        {
            return await Application.Current.MainPage.DisplayActionSheet(title, cancelText, destructionText, buttons);
        }

        /// <summary>
        /// Queues the alert on the UI thread and returns at once, without waiting for it to be
        /// shown or dismissed.
        /// </summary>
        public static void DisplayAlertOnMainThread(string title, string message, string cancelText)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert(title, message, cancelText);
            });
        }

        /// <summary>
        /// Replaces the whole navigation stack with a new NavigationPage rooted at page, with white
        /// bar text.
        /// </summary>
        public static void SetMainPage(Page page)
        {
            NavigationPage navigationPage = new NavigationPage(page)
            {
                BarTextColor = Color.White
            };

            Application.Current.MainPage = navigationPage;
        }
    }
}
