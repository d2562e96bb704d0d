/*
 * A padded button for one book on the book-selection screen. From the book's info and the
 * character it sets its text, enabled state, background color and ButtonType. The constructor and
 * ReBind both call Init, so a caller can call ReBind to refresh the button after the book or the
 * character has changed. The checks run in a fixed order, and the first one that matches wins.
 */
using System.Linq;

using LoneWolf.Droid.BL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Controls;

using Xamarin.Forms;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class SelectBookButton : ButtonWithPadding
    {
        public SelectBookButtonTypes ButtonType { get; set; }
        public BookInfo SelectedBookInfo { get; set; }
        /// <summary>
        /// This is the character that Init checks against for the current book and the books
        /// already finished.
        /// </summary>
        private Character CurrentCharacter { get; }

        public SelectBookButton(Character character, BookInfo bookInfo) : base()
        {
            CurrentCharacter = character;
            SelectedBookInfo = bookInfo;
            Init();
        }

        /// <summary>
        /// This reapplies Init from the current state. It does not reset ButtonType first, so a
        /// book that has become unavailable keeps its old type.
        /// </summary>
        public void ReBind()
        {
            this.Init();
        }

        /* Sets the text, color and type of the button from the book's state. */
        private void Init()
        {
            Text = string.Format("{0} - {1}", SelectedBookInfo.Number, SelectedBookInfo.Name);
            // A book that is not ready for play is disabled and gets a note. It returns before
            // ButtonType is set.
            IsEnabled = SelectedBookInfo.ReadyForPlaying;
            if (!IsEnabled)
            {
                BackgroundColor = Color.FromHex("212121"); // same as background color
                Text += "\n This book is not yet available";
                return;
            }
            // This check comes before the current and finished checks, so a book that is not
            // downloaded always offers the download, even if it is the character's current book.
            if (!BooksHelper.IsBookDownloaded(SelectedBookInfo.Number))
            {
                BackgroundColor = Color.FromHex("4b738e"); // custom
                Text += "\n Book is ready for download";
                ButtonType = SelectBookButtonTypes.ReadyForDownload;
                return;
            }
            // This is the character's current book. It is checked before the finished list, so a
            // book that matches both shows as Current.
            if (CurrentCharacter.CurrentBook == SelectedBookInfo.Number)
            {
                BackgroundColor = Color.Green;
                // Section 0 means character creation has not finished; otherwise the section
                // number is shown, for example "Current section 12".
                Text += CurrentCharacter.CurrentSection == 0 ? "\n Character creation" : "\n Current section " + CurrentCharacter.CurrentSection;
                ButtonType = SelectBookButtonTypes.Current;
                return;
            }
            // This is a book the character has already finished.
            if (CurrentCharacter.CompletedBooksList.Any(cb => cb == SelectedBookInfo.Number))
            {
                BackgroundColor = Color.Green;
                Text += "\n Book finished!";
                ButtonType = SelectBookButtonTypes.Previous;
                return;
            }
            // If nothing above matches, the book is downloaded but has not been started, so it is
            // New and adds no extra text.
            BackgroundColor = Color.FromHex("FF6A00"); // custom
            ButtonType = SelectBookButtonTypes.New;
        }
    }
}
