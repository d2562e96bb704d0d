/*
 * Checks that a failed book download reports an error and closes its page. The download page is
 * pushed modally over a book list and is given a TaskCompletionSource to complete. The test
 * expects the error alert, the completed task, and the book list back on top.
 */
using System.Linq;
using System.Threading.Tasks;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Pages;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace LoneWolf.Tests
{
    public class PlatformTests : TestHost
    {
        [Fact]
        public void FailedBookDownloadShowsErrorAndClosesPage()
        {
            // Nothing listens on port 1, so the download fails at once.
            var book = new BookInfo(1, "Voyage of the Moonstone", "21votm", null, true) { DownloadUrl = "http://127.0.0.1:1/21votm.zip" };
            // The test checks this task right after the last answer without awaiting it, so the
            // page must have completed it by the time the error alert is closed.
            var closed = new TaskCompletionSource<bool>();
            var books = new ContentPage { Title = "Books" };
            Host.Show(new NavigationPage(books));
            books.Navigation.PushModalAsync(new BookDownloadPage(book, closed));
            Host.RunUntilIdle();

            // Host.Tap on a disabled button throws InputException elsewhere in these tests, so
            // input "1" has to be sent before DOWNLOAD can be tapped.
            Assert.Contains("[3] DOWNLOAD (disabled)", Host.Render());
            Host.Send("1");
            Host.Tap("DOWNLOAD");
            Host.Answer("OK");

            Assert.Equal("Error", Host.Alerts.Single().Title);
            Assert.True(closed.Task.IsCompleted);
            Assert.Same(books, Host.Page);
        }
    }
}
