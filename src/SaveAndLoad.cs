/*
 * Implements ISaveAndLoad on the device file system and registers itself with the Xamarin.Forms
 * DependencyService. Character data is kept as text files in a Character_<name> folder under the
 * personal documents folder. A downloaded book archive is written to that folder, unpacked into
 * Books/<number>, and then deleted.
 */
using System;
using System.IO;
using LoneWolf.Droid.Helpers;
using System.IO.Compression;

[assembly: Xamarin.Forms.Dependency(typeof(LoneWolf.Droid.SaveAndLoad))]

namespace LoneWolf.Droid
{
    public class SaveAndLoad : ISaveAndLoad
    {
        private static string DocumentsPath => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public void SaveText(string characterName, string fileName, string text)
        {
            // For the name Bob and the file stats.json the path is
            // <documents>/Character_Bob/stats.json; the folder is created first so that writing
            // for a new character does not fail.
            string charaterDirectory = DocumentsPath + "/Character_" + characterName;
            CreateDirectory(charaterDirectory);

            File.WriteAllText(Path.Combine(charaterDirectory, fileName), text);
        }

        public string LoadText(string characterName, string fileName)
        {
            // Throws if the folder or the file does not exist; no directory is created here.
            return File.ReadAllText(Path.Combine(DocumentsPath + "/Character_" + characterName, fileName));
        }

        public void CreateDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                return;
            }

            Directory.CreateDirectory(path);
        }

        public void DeleteFile(string characterName, string fileName)
        {
            var filePath = Path.Combine(DocumentsPath + "/Character_" + characterName, fileName);

            if (!File.Exists(filePath))
            {
                return;
            }

            File.Delete(filePath);
        }

        public void DeleteDirectory(string characterName)
        {
            string directoryPath = DocumentsPath + "/Character_" + characterName;
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            // The recursive delete removes every file of the character together with the folder.
            Directory.Delete(directoryPath, true);
        }

        /// <summary>
        /// Any exception from writing or unpacking is caught and reported as false.
        /// </summary>
        public bool SaveBinary(byte[] file, string fileName, int bookNumber)
        {
            try
            {
                string bookPath = Path.Combine(DocumentsPath, fileName);

                File.WriteAllBytes(bookPath, file);

                if (File.Exists(bookPath))
                {
                    return ExtractZipFile(bookPath, bookNumber);
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool ExtractZipFile(string filePath, int bookNumber)
        {
            string destination = DocumentsPath + "/Books/" + bookNumber;

            CreateDirectory(destination);

            // Files left in the destination by an earlier or interrupted extraction are
            // overwritten.
            ZipFile.ExtractToDirectory(filePath, destination, true);

            // The archive is removed only after extraction succeeds; if extraction throws, the zip
            // stays in the documents folder.
            File.Delete(filePath);

            return true;
        }

        public bool IsBookDownloaded(int bookNumber)
        {
            // Checks only that the book folder exists, not what it contains.
            return Directory.Exists(DocumentsPath + "/Books/" + bookNumber);
        }
    }
}
