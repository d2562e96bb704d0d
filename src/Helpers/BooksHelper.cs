using LoneWolf.Droid.Helpers;
using Xamarin.Forms;

namespace LoneWolf.Droid.Helpers
{
    /// <summary>
    /// Asks the platform-specific save and load service whether a book is stored locally.
    /// </summary>
    public static class BooksHelper
    {
        /// <summary>
        /// Checks if the book was downloaded to internal memory.
        /// </summary>
        public static bool IsBookDownloaded(int bookNumber)
        {
            return DependencyService.Get<ISaveAndLoad>().IsBookDownloaded(bookNumber);
        }
    }
}
