using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using HtmlAgilityPack;
using LoneWolf.BL.WebApi;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.DL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL.Pages;
using LoneWolf.Helpers;
using LoneWolf.Helpers.Alerts;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// Keeps a profile's progress outside the database: checkpoints per book (0 before character
    /// creation, 1 at the first section) and one saved game, as JSON text in the profile's folder
    /// Character_&lt;name&gt;; reads a downloaded book's files from Books/&lt;number&gt;; and
    /// drives the cloud backups.
    /// </summary>
    public static class ProfileManager
    {
        private const string SavedGameFileName = "savedgame.json";
        private const string DatabaseFileName = "LWDB.db3";
        private const string BackupFileName = "backup.zip";
        /// <summary>
        /// Work folders for backups. Their names contain "override", so FileHelper neither copies
        /// nor clears them along with the private folder.
        /// </summary>
        private const string BackupFolderName = "backup_override";
        private const string RestoreFolderName = "restore_override";

        /// <summary>
        /// Lists are replaced rather than added to, so a loaded state holds only what was saved.
        /// </summary>
        private static readonly JsonSerializerSettings LoadSettings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private static ISaveAndLoad Storage => DependencyService.Get<ISaveAndLoad>();

        private static string PersonalFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        private static string CheckpointFileName(int book, int checkpoint) => $"checkpoint_{book}_{checkpoint}.json";

        #region Checkpoints and saved game
        /// <summary>
        /// Stores the character as it is now as the given checkpoint of its current book,
        /// replacing an earlier one, and sends it to the backup when backups are on.
        /// </summary>
        public static void CreateCheckpoint(Character character, int checkpoint)
        {
            SaveProfileFile(character, CheckpointFileName(character.CurrentBook, checkpoint));
        }

        /// <summary>
        /// Puts the character back to a checkpoint of a book and opens the page it was taken on:
        /// character creation for a checkpoint at section 0, else that section. A non-zero
        /// newBook starts that book from the loaded state instead (book 0, checkpoint 0 is the
        /// bare profile, so (character, 0, 0, n) starts book n from scratch).
        /// </summary>
        public static void LoadCheckpoint(Character character, int book, int checkpoint = 0, int newBook = 0)
        {
            string text;
            try
            {
                text = Storage.LoadText(character.Name, CheckpointFileName(book, checkpoint));
            }
            catch (IOException)
            {
                UserInterfaceHelper.DisplayAlertOnMainThread("Checkpoint missing", $"This profile has no checkpoint {checkpoint} for book {book}.", "OK");
                return;
            }

            // The saved game is kept apart from checkpoints: the character keeps the one it has now.
            string savedGame = character.SavedGameBookSection;
            LoadState(character, text);
            character.SavedGameBookSection = savedGame;
            if (newBook != 0)
            {
                character.CurrentBook = newBook;
                character.CurrentSection = 0;
            }
            DataManager.UpdateCharacterWithChildren(character);
            OpenPage(character.CurrentSection);
        }

        /// <summary>
        /// Stores the character, standing at the given section, as the profile's one saved game;
        /// the caller records the book and section in SavedGameBookSection.
        /// </summary>
        public static void SaveGame(Character character, int section)
        {
            SaveProfileFile(character, SavedGameFileName);
        }

        /// <summary>
        /// Puts the character back to the saved game and opens the given section of the book.
        /// </summary>
        public static void LoadSavedGame(Character character, int book, int section)
        {
            LoadState(character, Storage.LoadText(character.Name, SavedGameFileName));
            character.CurrentBook = book;
            character.CurrentSection = section;
            DataManager.UpdateCharacterWithChildren(character);
            OpenPage(section);
        }

        /// <summary>
        /// Deletes the saved game, if the character has one, and forgets where it was.
        /// </summary>
        public static void CheckAndDeleteSave(Character character)
        {
            if (string.IsNullOrEmpty(character.SavedGameBookSection))
            {
                return;
            }

            Storage.DeleteFile(character.Name, SavedGameFileName);
            character.SavedGameBookSection = string.Empty;
            DataManager.UpdateCharacterWithChildren(character);
        }

        /// <summary>
        /// Deletes the profile's rows, its folder and, when backups are on, its copy on the server.
        /// </summary>
        public static async Task DeleteProfile(Character character)
        {
            DataManager.DeleteCharacterRecursive(character);
            Storage.DeleteDirectory(character.Name);
            if (App.CurrentId == character.Id)
            {
                App.CurrentCharacter = null;
                App.CurrentId = 0;
            }

            if (App.UseSaveBackups)
            {
                await UploadProfileChange(() => BackupFilesApi.DeleteProfile(character.Name));
            }
        }

        private static void SaveProfileFile(Character character, string fileName)
        {
            string text = JsonConvert.SerializeObject(character);
            Storage.SaveText(character.Name, fileName, text);
            if (App.UseSaveBackups)
            {
                // Not awaited: the upload catches and reports its own failures.
                _ = UploadProfileChange(() => BackupFilesApi.UploadFileForProfile(text, fileName, character.Name));
            }
        }

        /// <summary>
        /// Sends a profile change only when this device may upload, as OnSleep does. A change that
        /// is not sent, or one sent after an earlier one that was not, leaves the last backup not
        /// done, so the next upload on sleep sends the whole backup.
        /// </summary>
        private static async Task UploadProfileChange(Func<Task<Response>> upload)
        {
            bool done = App.LastBackupDone;
            App.LastBackupDone = false;
            App.LastBackupDone = await CheckBackupStatus(false) && (await upload()).IsSuccessful && done;
        }

        /// <summary>
        /// Overwrites the character's values with the saved ones. The character's, items' and
        /// modifiers' keys are not in the JSON, so the character keeps its own Id and the loaded
        /// items and modifiers are stored as new rows when it is next updated with its children.
        /// </summary>
        private static void LoadState(Character character, string text)
        {
            JsonConvert.PopulateObject(text, character, LoadSettings);
            character.LoadCharacter();
            App.CurrentCharacter = character;
            App.CurrentId = character.Id;
        }

        private static void OpenPage(int section)
        {
            UserInterfaceHelper.SetMainPage(section == 0 ? new CharacterCreationPage() : (Page)new SectionPage(section));
        }
        #endregion

        #region Book files
        /// <summary>
        /// The parsed file of a downloaded book, or null when the book has no such file.
        /// </summary>
        public static async Task<HtmlDocument> GetHtmlDocument(int book, string fileName)
        {
            string path = GetFilePath(book, fileName);
            if (!File.Exists(path))
            {
                return null;
            }

            var document = new HtmlDocument();
            document.LoadHtml(await File.ReadAllTextAsync(path));
            return document;
        }

        /// <summary>
        /// Where a file of a downloaded book (a map or an illustration) is kept.
        /// </summary>
        public static string GetFilePath(int book, string fileName)
        {
            return Path.Combine(PersonalFolder, "Books", book.ToString(), fileName);
        }
        #endregion

        #region Backups
        /// <summary>
        /// True when backups are on and this device may upload: the server holds no backup newer
        /// than the last one this device started. When another device has uploaded since, false,
        /// and with notifyUser an alert says how to take that backup.
        /// </summary>
        public static async Task<bool> CheckBackupStatus(bool notifyUser)
        {
            if (!App.UseSaveBackups)
            {
                return false;
            }

            Response<long> serverTimestamp = await BackupFilesApi.LastBackupTimestamp();
            if (!serverTimestamp.IsSuccessful)
            {
                return false;
            }

            bool upToDate = serverTimestamp.Data <= App.LastBackupTimestamp;
            if (!upToDate && notifyUser)
            {
                await UserInterfaceHelper.DisplayAlert("Newer backup on the server",
                    "The cloud backup was saved from another device after the last backup of this one, so this device will not overwrite it. " +
                    "To continue from it, turn Use Cloud Save Backups off and on again in the settings and choose Restore.", "OK");
            }
            return upToDate;
        }

        /// <summary>
        /// Sends the database file to the backup, or the whole backup when the last one did not
        /// get through, so that the profile files that were not sent go with it.
        /// </summary>
        public static async Task UploadDatabase()
        {
            if (!App.LastBackupDone)
            {
                await UploadFullBackup();
                return;
            }
            await BackupFilesApi.UploadFile(LoneWolfDatabase.DatabaseFilePath, DatabaseFileName);
        }

        /// <summary>
        /// Zips the private folder without the books and sends it as the whole backup.
        /// </summary>
        public static async Task<bool> UploadFullBackup()
        {
            string workFolder = Path.Combine(PersonalFolder, BackupFolderName);
            try
            {
                DeleteFolder(workFolder);
                string copyFolder = Path.Combine(workFolder, "data");
                // A copy is zipped, so the open database is read once and the zip is not written
                // into the folder it is made from.
                FileHelper.PersonalFolderCopy(PersonalFolder, copyFolder, true);
                string zipPath = Path.Combine(workFolder, BackupFileName);
                ZipFile.CreateFromDirectory(copyFolder, zipPath);
                Response response = await BackupFilesApi.UploadBackupFile(zipPath, BackupFileName);
                return response.IsSuccessful;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "MethodName", "UploadFullBackup" } });
                return false;
            }
            finally
            {
                DeleteFolder(workFolder);
            }
        }

        /// <summary>
        /// Replaces the private folder's data (not the books) with a backup zip. The zip is
        /// unpacked before anything is cleared, so a broken one changes nothing. The caller
        /// reloads the database.
        /// </summary>
        public static bool RestoreGameFromBackup(byte[] backupZip)
        {
            string workFolder = Path.Combine(PersonalFolder, RestoreFolderName);
            try
            {
                DeleteFolder(workFolder);
                Directory.CreateDirectory(workFolder);
                string zipPath = Path.Combine(workFolder, BackupFileName);
                File.WriteAllBytes(zipPath, backupZip);
                string dataFolder = Path.Combine(workFolder, "data");
                ZipFile.ExtractToDirectory(zipPath, dataFolder);

                FileHelper.ClearPersonalFolder(PersonalFolder);
                FileHelper.PersonalFolderCopy(dataFolder, PersonalFolder, true);
                // The device now holds the server's latest data, so its next uploads may follow it.
                App.LastBackupTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                App.LastBackupDone = true;
                return true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "MethodName", "RestoreGameFromBackup" } });
                return false;
            }
            finally
            {
                DeleteFolder(workFolder);
            }
        }

        private static void DeleteFolder(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        #endregion
    }
}
