/*
 * Storage abstraction. Text files are keyed by character name and file name, and directories can
 * be created or deleted. Binary saves and download checks are keyed by book number.
 */
namespace LoneWolf.Droid.Helpers
{
    public interface ISaveAndLoad
    {
        void SaveText(string characterName, string filename, string text);
        string LoadText(string characterName, string filename);
        void CreateDirectory(string path);
        void DeleteDirectory(string characterName);
        void DeleteFile(string characterName, string fileName);
        bool SaveBinary(byte[] file, string fileName, int bookNumber);
        bool IsBookDownloaded(int bookNumber);
    }
}
