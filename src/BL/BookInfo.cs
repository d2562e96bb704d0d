namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// Represents book information
    /// </summary>
    public class BookInfo
    {
        /// <summary>
        /// Book number
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// Book title
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Extracted files folder name
        /// </summary>
        public string FolderName { get; set; }
        /// <summary>
        /// http url for book download
        /// </summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Is book can be used for playing app
        /// </summary>
        public bool ReadyForPlaying { get; set; }

        /// <summary>
        /// Stores every value as given without checks, so null strings and any number, including
        /// zero or negative, are kept. When LONEWOLF_BOOK_HOST_URL is set, the book is asked from
        /// that host as &lt;host&gt;/books/&lt;folderName&gt; instead of downloadUrl.
        /// </summary>
        public BookInfo(int number, string name,
                        string folderName, string downloadUrl, bool readyForPlaying)
        {
            Number = number;
            Name = name;
            FolderName = folderName;
            DownloadUrl = System.Environment.GetEnvironmentVariable("LONEWOLF_BOOK_HOST_URL") is string host ? host.TrimEnd('/') + "/books/" + folderName : downloadUrl;
            ReadyForPlaying = readyForPlaying;
        }
    }
}
