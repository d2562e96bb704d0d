using System;
using System.Threading.Tasks;
using LoneWolf.Droid;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Pages;
using Xamarin.Forms;

namespace LoneWolf.Helpers
{
    public static class RandomNumberHelper
    {
        /// <summary>
        /// Gets a random number, either from Rand or via triggering the RandomNumberPage.
        /// </summary>
        /// <returns>The random number (0-9).</returns>
        public static async Task<int> GetRandomNumber()
        {
            // With the table option on, a modal RandomNumberPage supplies the number by completing
            // the TaskCompletionSource. Because of ConfigureAwait(false), the method may resume
            // off the UI thread.
            if (App.UseRandomNumberTable)
            {
                TaskCompletionSource<int> completionSource = new TaskCompletionSource<int>();
                
                await Application.Current.MainPage.Navigation.PushModalAsync(new RandomNumberPage(completionSource))
                    .ConfigureAwait(false);
                
                await completionSource.Task.ConfigureAwait(false);

                GC.Collect();

                // The task has already completed here, so Result does not block.
                return completionSource.Task.Result;
            }

            // Next(10) yields 0 to 9 inclusive.
            return new Random().Next(10);
        }
    }
}
