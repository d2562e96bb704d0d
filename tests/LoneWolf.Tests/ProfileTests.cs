/*
 * Drives the profile pages through Host after StartApp, and also calls ProfileManager directly. It
 * then checks how profiles, checkpoints, saved games and backups change the database rows and each
 * profile's folder. Asynchronous work is driven by RunUntilIdle or RunUntil before any assertion.
 * A second class checks the backup status against a LocalServer that is shared across its tests
 * and emptied in its constructor.
 */
using System.IO;
using System.Linq;
using LoneWolf.Droid;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.UIL.Pages;
using Stubs;
using Xunit;

namespace LoneWolf.Tests
{
    /// <summary>
    /// Profiles from the first page, and ProfileManager's rules for checkpoints and backups.
    /// </summary>
    public class ProfileTests : SampleBookTest
    {
        [Fact]
        public void ProfileIsCreatedUnderAKaiNameThatIsNotTaken()
        {
            // Inserted before StartApp so the name is already taken when the creation page checks
            // it, and it stays first in the list asserted below.
            DataManager.InsertCharacter(new Character("Taken"));
            StartApp();
            Host.Tap("CREATE NEW PROFILE");

            Host.Tap("VIEW KAI NAMES");
            Assert.Equal(" Kai Names", Host.Page.Title);
            Host.Send("back");
            Host.Tap("GENERATE A KAI NAME");
            // The generated Kai name is expected in the entry field as two words.
            Assert.Matches(@"entry: \w+ \w+", Host.Render());
            Host.Type("Taken");
            // The taken name raises the "Name not available" alert, answered with OK below, and
            // creation only proceeds with the second name.
            Host.Tap("NEXT");
            Host.Answer("OK");
            Host.Type("Swift Dancer");
            Host.Tap("NEXT");

            Assert.Equal("Name not available", Host.Alerts.Single().Title);
            Assert.IsType<BookSelectionPage>(Host.Page);
            Assert.Equal(new[] { "Taken", "Swift Dancer" }, DataManager.GetAllCharactersWithChildren().Select(character => character.Name));
            // Creating a profile also writes its first checkpoint, for book 0 and section 0, into
            // that profile's folder.
            Assert.True(File.Exists(Path.Combine(ProfileFolder("Swift Dancer"), "checkpoint_0_0.json")));
        }

        [Fact]
        public void ProfileNameIsCutToFifteenCharactersAndNeedsMoreThanSpaces()
        {
            StartApp();
            Host.Tap("CREATE NEW PROFILE");

            Host.Type("   ");
            // A name of only spaces is refused: NEXT throws InputException instead of moving on.
            Assert.Throws<InputException>(() => Host.Tap("NEXT"));
            Host.Type("_");
            Assert.Throws<InputException>(() => Host.Tap("NEXT"));
            // Seventeen characters: cutting to the first fifteen drops "i_", which leaves "Swift
            // Dancer Ka" as the stored name.
            Host.Type("Swift Dancer Kai_");
            Host.Tap("NEXT");

            Assert.Equal(new[] { "Swift Dancer Ka" }, DataManager.GetAllCharactersWithChildren().Select(character => character.Name));
        }

        [Fact]
        public void ChosenProfileIsLoadedForBookSelection()
        {
            var hero = Hero(4);
            StartApp();

            // Each profile is listed by name with book/section. Hero(n) places the profile at book
            // 1, section n, as the missing-checkpoint test asserts with (1, 3).
            Host.Tap("Hero - current book: 1/4");

            Assert.IsType<BookSelectionPage>(Host.Page);
            Assert.Equal(hero.Id, App.CurrentCharacter.Id);
            // Loading brings the items with the character, so the backpack holds the single Meal
            // the profile was created with.
            Assert.Equal(new[] { "Meal" }, App.CurrentCharacter.BackpackObs.Select(item => item.Name));
        }

        [Fact]
        public void DeletedProfileLosesItsRowsAndFolder()
        {
            Hero(4);
            Hero(2, "Other");
            StartApp();

            Host.Tap("Hero - current book: 1/4");
            Host.Tap("DELETE PROFILE");
            // Confirming deletes only the chosen profile's rows and folder; the other profile
            // keeps both.
            Host.Answer("Yes");

            Assert.IsType<ProfileSelectionPage>(Host.Page);
            Assert.DoesNotContain("Hero - current book", Host.Render());
            Assert.Equal(new[] { "Other" }, DataManager.GetAllCharactersWithChildren().Select(character => character.Name));
            Assert.False(Directory.Exists(ProfileFolder("Hero")));
            Assert.True(Directory.Exists(ProfileFolder("Other")));
        }

        [Fact]
        public void CheckpointReplacesTheItemsInsteadOfAddingToThem()
        {
            var hero = Hero(3);
            StartApp();
            // Added and stored after the checkpoint was written, so loading the checkpoint has to
            // drop it from memory and from the rows.
            hero.AddItem(new Item("Rope", StorageType.Backpack));
            DataManager.UpdateCharacterWithChildren(hero);

            ProfileManager.LoadCheckpoint(hero, 1, 1);
            // LoadCheckpoint's result is not awaited, so the host runs until idle before anything
            // is checked.
            Host.RunUntilIdle();

            Assert.Equal(new[] { "Meal" }, hero.BackpackObs.Select(item => item.Name));
            Assert.Equal(new[] { "Meal" }, DataManager.GetCharacterWithChildren(hero.Id).Items.Select(item => item.Name));
        }

        [Fact]
        public void CheckpointDoesNotBringBackADeletedSave()
        {
            var hero = Hero(2);
            // The save is written before the checkpoint, so the checkpoint captures a character
            // whose saved section is "1-2".
            hero.SavedGameBookSection = "1-2";
            ProfileManager.SaveGame(hero, 2);
            ProfileManager.CreateCheckpoint(hero, 1);
            StartApp();

            // Deleting the save clears the saved section, and the checkpoint loaded afterwards
            // must leave it empty instead of restoring "1-2".
            ProfileManager.CheckAndDeleteSave(hero);
            ProfileManager.LoadCheckpoint(hero, 1, 1);
            Host.RunUntilIdle();

            Assert.Equal("", DataManager.GetCharacterWithChildren(hero.Id).SavedGameBookSection);
        }

        [Fact]
        public void MissingCheckpointIsReportedAndChangesNothing()
        {
            var hero = Hero(3);
            StartApp();

            // No checkpoint exists for book 2, so the load raises one alert, keeps the character
            // at book 1, section 3, and leaves the profile list showing.
            ProfileManager.LoadCheckpoint(hero, 2, 1);
            Host.RunUntilIdle();

            Assert.Equal("Checkpoint missing", Host.Alerts.Single().Title);
            Assert.Equal((1, 3), (hero.CurrentBook, hero.CurrentSection));
            Assert.IsType<ProfileSelectionPage>(Host.Page);
        }

        [Fact]
        public void BrokenBackupIsRefusedBeforeAnythingIsCleared()
        {
            Hero(3);
            StartApp();

            // Three bytes are not a readable backup, so the restore returns false. The database,
            // the checkpoint and the absence of restore_override all stay as they were.
            Assert.False(ProfileManager.RestoreGameFromBackup(new byte[] { 1, 2, 3 }));

            Assert.True(File.Exists(Path.Combine(PrivateFolder, "LWDB.db3")));
            Assert.True(File.Exists(Path.Combine(ProfileFolder("Hero"), "checkpoint_1_1.json")));
            Assert.False(Directory.Exists(Path.Combine(PrivateFolder, "restore_override")));
        }
    }

    /// <summary>
    /// The backup status check against stubs/Server.
    /// </summary>
    public class BackupStatusTests : SampleBookTest, IClassFixture<LocalServer>
    {
        public BackupStatusTests(LocalServer server)
        {
            // The server is shared by the whole class, so each test starts by removing any backup
            // an earlier test left.
            server.Clear();
        }

        [Fact]
        public void NewerBackupOfAnotherDeviceIsNotOverwritten()
        {
            StartApp();
            Hero(3);
            App.UseSaveBackups = true;
            var upload = ProfileManager.UploadFullBackup();
            // The upload is polled through RunUntil so the host keeps processing while it runs.
            RunUntil(() => upload.IsCompleted);
            Assert.True(upload.Result);
            // As if another device had uploaded after this one's last backup.
            App.LastBackupTimestamp -= 1000;

            // The restart raises the awaited alert. The explicit check afterwards must add no
            // second alert, as Single requires, and must return false.
            StartApp();
            RunUntil(() => Host.Alerts.Any());
            var sleepCheck = ProfileManager.CheckBackupStatus(false);
            RunUntil(() => sleepCheck.IsCompleted);

            Assert.Equal("Newer backup on the server", Host.Alerts.Single().Title);
            Assert.False(sleepCheck.Result);
        }
    }
}
