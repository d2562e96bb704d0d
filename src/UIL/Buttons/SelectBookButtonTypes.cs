/*
 * Four states a book-selection button can take, numbered 0 to 3.
 */
namespace LoneWolf.Droid.UIL.Buttons
{
    public enum SelectBookButtonTypes
    {
        Current,
        New,
        Previous,
        ReadyForDownload
    }
}
