/*
 * Exercises the book download and the cloud backups through the app's pages, against a server
 * child process run by LocalServer, and checks the files the server keeps for the user. Each test
 * class shares one LocalServer, which each test constructor empties. Helpers add profiles with a
 * first checkpoint and turn backups on through SettingsPage while answering the alerts in order. A
 * second device is played by switching the private folder, reloading the database and starting the
 * app again. LocalServer chooses a loopback port and sets the app's server addresses before any
 * test runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LoneWolf.Droid;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.UIL.Pages;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace LoneWolf.Tests
{
    /// <summary>
    /// The book download and the cloud backups, through the app's pages, against stubs/Server.
    /// </summary>
    public class ServerTests : TestHost, IClassFixture<LocalServer>
    {
        private readonly LocalServer _server;
        private readonly string _backup;

        public ServerTests(LocalServer server)
        {
            _server = server;
            server.Clear();
            // The server keeps a user's backup under DataFolder, then the user name read from this
            // environment variable or "local-user", then backup.
            _backup = Path.Combine(server.DataFolder, Environment.GetEnvironmentVariable("LONEWOLF_GOOGLE_USER") ?? "local-user", "backup");
        }

        [Fact]
        public void BookDownloadsWithProgressAndUnpacksUnderItsNumber()
        {
            StartApp();
            App.CurrentCharacter = AddProfile("Reader");
            Host.Show(new NavigationPage(new BookSelectionPage()));

            // The entry says the book is ready for download until it has been fetched; after
            // unpacking, the same entry loses that line.
            Host.Tap("1 - Voyage of the Moonstone\n Book is ready for download");
            Host.Send("1");
            Host.Tap("DOWNLOAD");
            // Waits for the first alert; by then the page has shown the download at 100% and the
            // unpacking step.
            RunUntil(() => Host.Alerts.Count > 0);

            Assert.Contains("Downloading - 100%", Host.Render());
            Assert.Contains("Unpacking...", Host.Render());
            // The download raises a single alert, the success message, which is closed here.
            Host.Answer("OK");
            Assert.Equal("Success", Host.Alerts.Single().Title);
            // The book is unpacked under Books/1, the book's number.
            Assert.True(File.Exists(Path.Combine(PrivateFolder, "Books", "1", "sect1.htm")));
            Assert.Contains("1 - Voyage of the Moonstone", Host.Render());
            Assert.DoesNotContain("1 - Voyage of the Moonstone\n Book is ready for download", Host.Render());
        }

        [Fact]
        public void TurningBackupsOnWithNoServerBackupUploadsOne()
        {
            StartApp();
            AddProfile("Hero");

            // With no backup on the server, one OK is enough, after which the database and each
            // profile folder are uploaded.
            ToggleBackups("OK");

            Assert.Equal("Success", Host.Alerts.Single().Title);
            Assert.True(App.UseSaveBackups);
            Assert.True(File.Exists(Path.Combine(_backup, "LWDB.db3")));
            // The checkpoint AddProfile wrote is part of the upload, under Character_ and the
            // profile name.
            Assert.True(File.Exists(Path.Combine(_backup, "Character_Hero", "checkpoint_0_0.json")));
        }

        [Fact]
        public void BackupsStayOffWhenTheServerCannotStoreTheUpload()
        {
            StartApp();
            AddProfile("Hero");
            // A file where the server keeps the backup folder: no backup is found, and the upload
            // can't be stored.
            Directory.CreateDirectory(Path.GetDirectoryName(_backup));
            File.WriteAllText(_backup, "");

            // The failed upload switches the setting back off, both on the page and in
            // App.UseSaveBackups.
            ToggleBackups("OK");

            Assert.Equal("Error while uploading backup to the server. Please try again later.", Host.Alerts.Single().Message);
            Assert.Contains("Use Cloud Save Backups  [1] switch: off", Host.Render());
            Assert.False(App.UseSaveBackups);
        }

        [Fact]
        public void ChoosingRestoreReplacesLocalProfilesWithTheBackup()
        {
            // Another device leaves a backup holding Saved, while this device has Local, so
            // turning backups on finds two sets of profiles.
            BackupFromAnotherDevice("Saved", "OK");
            AddProfile("Local");

            // Answers in order: OK to the warning, Restore in the choose sheet, and OK to the
            // success alert.
            ToggleBackups("OK", "Restore", "OK");

            Assert.Equal(new[] { "Warning", "Choose", "Success" }, Host.Alerts.Select(alert => alert.Title));
            // Restoring replaces the local profiles, and their folders, with the backup's.
            Assert.Equal(new[] { "Saved" }, DataManager.GetAllCharactersWithChildren().Select(character => character.Name));
            Assert.True(Directory.Exists(Path.Combine(PrivateFolder, "Character_Saved")));
            Assert.False(Directory.Exists(Path.Combine(PrivateFolder, "Character_Local")));
        }

        [Fact]
        public void ChoosingUploadReplacesTheServerBackup()
        {
            BackupFromAnotherDevice("Saved", "OK");
            AddProfile("Local");

            // Upload overwrites the server's backup with this device's profiles and leaves the
            // local ones as they were.
            ToggleBackups("OK", "Upload", "OK");

            Assert.Equal("Success", Host.Alerts.Last().Title);
            Assert.Equal(new[] { "Local" }, DataManager.GetAllCharactersWithChildren().Select(character => character.Name));
            Assert.True(Directory.Exists(Path.Combine(_backup, "Character_Local")));
            Assert.False(Directory.Exists(Path.Combine(_backup, "Character_Saved")));
        }

        [Fact]
        public void SleepUploadsTheDatabaseWhenABackupIsDue()
        {
            var activity = StartApp();
            AddProfile("Hero");
            ToggleBackups("OK");
            AddProfile("Later");
            string database = Path.Combine(PrivateFolder, "LWDB.db3");
            // The later profile's checkpoint reaches the server on its own, but the database
            // stored there is still the one from the earlier upload.
            RunUntil(() => File.Exists(Path.Combine(_backup, "Character_Later", "checkpoint_0_0.json")));
            Assert.NotEqual(File.ReadAllBytes(database), File.ReadAllBytes(Path.Combine(_backup, "LWDB.db3")));

            // PerformStop puts the app to sleep, which uploads the database when a backup is due,
            // so the two files end up byte for byte equal.
            activity.PerformStop();

            RunUntil(() => File.ReadAllBytes(database).SequenceEqual(File.ReadAllBytes(Path.Combine(_backup, "LWDB.db3"))));
        }

        [Fact]
        public void DeletingAProfileDeletesItsServerCopy()
        {
            StartApp();
            App.CurrentCharacter = AddProfile("Hero");
            ToggleBackups("OK");
            Assert.True(Directory.Exists(Path.Combine(_backup, "Character_Hero")));
            Host.Show(new NavigationPage(new BookSelectionPage()));

            // DELETE PROFILE acts on the current character set above. Its server folder goes,
            // while the server's database file stays.
            Host.Tap("DELETE PROFILE");
            Host.Answer("Yes");

            RunUntil(() => !Directory.Exists(Path.Combine(_backup, "Character_Hero")));
            Assert.True(File.Exists(Path.Combine(_backup, "LWDB.db3")));
        }

        [Fact]
        public void GameSavedWhileTheServerIsDownIsSentOnTheNextSleep()
        {
            var activity = StartApp();
            var hero = AddProfile("Hero");
            ToggleBackups("OK");
            // Standard error is captured so the test can wait for the failed call logged there.
            // The finally block restores the writer and restarts the server even if the wait
            // fails.
            var log = new StringWriter();
            var console = Console.Error;
            Console.SetError(log);
            _server.Stop();
            try
            {
                ProfileManager.SaveGame(hero, 2);
                // A logged entry naming LastBackupTimestamp shows the save tried to reach the
                // server while it was down.
                RunUntil(() => log.ToString().Contains("MethodName=LastBackupTimestamp"));
            }
            finally
            {
                Console.SetError(console);
                _server.Start();
            }

            // On the next sleep, the save that could not be sent earlier is uploaded.
            activity.PerformStop();

            RunUntil(() => File.Exists(Path.Combine(_backup, "Character_Hero", "savedgame.json")));
        }

        [Fact]
        public void DeviceWithAnOlderBackupChangesNothingOnTheServer()
        {
            StartApp();
            AddProfile("Hero");
            ToggleBackups("OK");
            // The other device answers Upload, so the server's backup is newer than this device's
            // last one. After OK, the one alert is the newer-backup notice.
            var activity = BackupFromAnotherDevice("Saved", "OK", "Upload", "OK");
            Host.Answer("OK");
            Assert.Equal("Newer backup on the server", Host.Alerts.Single().Title);
            // Snapshot of every server file and its content before this device saves and sleeps.
            var server = ServerFiles();

            ProfileManager.SaveGame(DataManager.GetAllCharactersWithChildren().Single(), 2);
            activity.PerformStop();
            Host.RunUntilIdle();

            // Neither the save nor the sleep changes any file on the server.
            Assert.Equal(server, ServerFiles());
        }

        /// <summary>
        /// The user's files on the server (the backup and its timestamp), each with its content.
        /// </summary>
        private string[] ServerFiles()
        {
            // Each entry is a relative path plus base64 content, sorted, so two snapshots compare
            // equal only when the files and their bytes match.
            string user = Path.GetDirectoryName(_backup);
            return Directory.GetFiles(user, "*", SearchOption.AllDirectories)
                .Select(file => Path.GetRelativePath(user, file) + " " + Convert.ToBase64String(File.ReadAllBytes(file))).OrderBy(file => file).ToArray();
        }

        private static Character AddProfile(string name)
        {
            var character = new Character(name);
            DataManager.InsertCharacter(character);
            // Backups upload this book 0, section 0 checkpoint under the profile's Character_
            // folder.
            ProfileManager.CreateCheckpoint(character, 0);
            return character;
        }

        /// <summary>
        /// Turns "Use Cloud Save Backups" on and answers the alerts and action sheets that follow.
        /// </summary>
        private static void ToggleBackups(params string[] answers)
        {
            // Counts the answers given before this call, so the wait below knows when every answer
            // passed here has been used.
            int answered = Host.Alerts.Count(alert => alert.Answer != null);
            Host.Show(new NavigationPage(new SettingsPage()));
            Host.Send("1");
            Host.Answer(answers);
            // Waits until each answer is recorded, then runs idle so the work following the last
            // alert also finishes.
            RunUntil(() => Host.Alerts.Count(alert => alert.Answer != null) == answered + answers.Length);
            Host.RunUntilIdle();
        }

        /// <summary>
        /// Another device, with its own private folder, turns backups on with one profile,
        /// answering with <paramref name="answers"/>; then this test's device starts.
        /// </summary>
        private MainActivity BackupFromAnotherDevice(string profile, params string[] answers)
        {
            string otherDevice = PrivateFolder + "-other";
            Host.Start(otherDevice);
            // DataManager reopens the database after each switch, so it reads and writes the
            // folder just started.
            DataManager.Instance.ReloadDatabase();
            StartApp();
            AddProfile(profile);
            ToggleBackups(answers);

            Host.Start(PrivateFolder);
            DataManager.Instance.ReloadDatabase();
            // Removed once this device is back, so only the server still holds the other device's
            // profile.
            Directory.Delete(otherDevice, true);
            return StartApp();
        }
    }

    /// <summary>
    /// Runs stubs/Server as a child process on a free loopback port with a data folder of its own
    /// for one test class, and stops it afterwards. The port is picked when the test assembly
    /// loads and put into LONEWOLF_BACKUP_URL and LONEWOLF_BOOK_HOST_URL, because BackupFilesApi
    /// reads its address once per process.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Static, so every LocalServer in the process listens on the port given to the app when
        /// the module loaded.
        /// </summary>
        private static readonly int Port = FreePort();
        /// <summary>
        /// The platform points HOME at each test's private folder; the server keeps the user's own.
        /// </summary>
        private static string _home;
        private Process _process;

        public LocalServer()
        {
            Start();
        }

        /// <summary>
        /// A new temporary folder per instance, kept across Stop and Start, so stored backups
        /// survive a restart until Clear.
        /// </summary>
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "LoneWolf.Server." + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Starts the server on the port the app was pointed at, keeping the backups it had.
        /// </summary>
        public void Start()
        {
            string project = AppContext.BaseDirectory;
            // Walks up from the test output folder until the solution file is found, then descends
            // to stubs/Server.
            while (!File.Exists(Path.Combine(project, "LoneWolf.slnx")))
            {
                project = Path.GetDirectoryName(project.TrimEnd('/'));
            }
            project = Path.Combine(project, "stubs", "Server");

            var listening = new TaskCompletionSource<bool>();
            _process = Start($"\"{Path.Combine(project, "bin", "Debug", "net10.0", "LoneWolf.Server.dll")}\" {Port} --DataFolder \"{DataFolder}\"");
            // A null line means output ended, which completes the start as failed; the listening
            // line completes it as started.
            _process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null || e.Data.Contains("Now listening on"))
                {
                    listening.TrySetResult(e.Data != null);
                }
            };
            _process.BeginOutputReadLine();
            // Waits up to 60 seconds; on a timeout or ended output, the process is killed, the
            // data folder removed, and the error thrown.
            if (!listening.Task.Wait(TimeSpan.FromSeconds(60)) || !listening.Task.Result)
            {
                Dispose();
                throw new InvalidOperationException("stubs/Server did not start.");
            }
        }

        /// <summary>
        /// Stops the server, so the app can't reach it.
        /// </summary>
        public void Stop()
        {
            // Kills the whole process tree and waits for it to exit, so the port is no longer
            // served when Stop returns.
            _process.Kill(true);
            _process.WaitForExit();
        }

        [ModuleInitializer]
        internal static void PointAppAtServer()
        {
            // Reads HOME here so the value from before the platform moves it is kept, then points
            // both server addresses at the chosen port.
            _home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("LONEWOLF_BACKUP_URL", $"http://127.0.0.1:{Port}/");
            Environment.SetEnvironmentVariable("LONEWOLF_BOOK_HOST_URL", $"http://127.0.0.1:{Port}");
        }

        /// <summary>
        /// Forgets every backup the server keeps.
        /// </summary>
        public void Clear()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }

        public void Dispose()
        {
            // Stopping first means the server no longer writes into DataFolder while it is
            // deleted.
            Stop();
            Clear();
        }

        private static Process Start(string arguments)
        {
            var start = new ProcessStartInfo("dotnet", arguments)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // The child gets the HOME recorded at module load, not the test's private folder.
            start.Environment["HOME"] = _home;
            return Process.Start(start);
        }

        private static int FreePort()
        {
            // Listening on port 0 makes the system choose an unused port, which is read back from
            // the endpoint and released for the server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
