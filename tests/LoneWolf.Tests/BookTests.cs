/*
 * Drives the app through Host over a private folder holding copies of the sample book. Heroes and
 * checkpoints are stored through DataManager and ProfileManager, the app is started, and the tests
 * tap labels and answer alerts. They then check the rendered screen, the current page and what was
 * stored. SampleBookTest prepares book 1 and a bare page, so each test can store its heroes before
 * it calls StartApp.
 */
using System;
using System.IO;
using System.Linq;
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
    /// A private folder with the sample book (stubs/SampleBook) unpacked as book 1, and the app
    /// started on it as the launcher does.
    /// </summary>
    public abstract class SampleBookTest : TestHost
    {
        protected SampleBookTest()
        {
            // Every test starts with book 1. File.Copy below does not overwrite, so adding book 1
            // a second time would throw an IOException.
            AddBook(1);
            // The app's settings live on the current Application, so heroes can be stored before
            // the app starts.
            Host.Show(new ContentPage());
        }

        /// <summary>
        /// Where the tests look for a hero's checkpoint and saved game files, e.g. Character_Novice
        /// under the private folder.
        /// </summary>
        protected string ProfileFolder(string name) => Path.Combine(PrivateFolder, "Character_" + name);

        protected void AddBook(int number)
        {
            // Walks up from the test binaries to the first folder holding LoneWolf.slnx, whose
            // stubs/SampleBook folder supplies the book files.
            string folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "LoneWolf.slnx")))
            {
                // BaseDirectory ends in a separator, and GetDirectoryName("/repo/tests/bin/")
                // gives "/repo/tests/bin", the same folder, so the slash is trimmed first to make
                // each step go up one level.
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            string books = Path.Combine(PrivateFolder, "Books", number.ToString());
            Directory.CreateDirectory(books);
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "stubs", "SampleBook")))
            {
                File.Copy(file, Path.Combine(books, Path.GetFileName(file)));
            }
        }

        /// <summary>
        /// A stored hero in book 1 with a Meal and checkpoints 0 (before character creation) and 1
        /// (section 1), standing at <paramref name="section"/>.
        /// </summary>
        protected static Character Hero(int section, string name = "Hero")
        {
            var hero = new Character(name) { CurrentBook = 1, ItemsSizeCheckDone = true };
            DataManager.InsertCharacter(hero);
            // Checkpoint 0 is taken right after the insert, before any stats, disciplines or items
            // are set, so it holds the bare hero.
            ProfileManager.CreateCheckpoint(hero, 0);
            hero.CombatSkillBase = 30;
            hero.EnduranceBase = hero.EnduranceCurrent = 30;
            hero.Disciplines.AddRange(new[] { Disciplines.Deliverance, Disciplines.KaiAlchemy, Disciplines.KaiSurge, Disciplines.KaiScreen, Disciplines.Telegnosis });
            hero.AddItem(new Item("Meal", StorageType.Backpack));
            hero.CurrentSection = 1;
            DataManager.UpdateCharacterWithChildren(hero);
            // Checkpoint 1 is taken at section 1. Only afterwards is the section moved and stored
            // again, so the checkpoints stay at 0 and 1.
            ProfileManager.CreateCheckpoint(hero, 1);
            hero.CurrentSection = section;
            DataManager.UpdateCharacterWithChildren(hero);
            return hero;
        }

        /// <summary>
        /// Shows the section as the running app does, with <paramref name="hero"/> playing.
        /// </summary>
        protected static void Play(Character hero)
        {
            // Binds the UI loop to this thread first, so the page's loading comes back to it.
            Host.RunUntilIdle();
            App.CurrentCharacter = hero;
            Application.Current.MainPage = new NavigationPage(new SectionPage(hero.CurrentSection));
            // The second pass lets the page finish loading before the caller inspects it.
            Host.RunUntilIdle();
        }

        protected static string Opened(Action action)
        {
            // Captures Host output while action runs and returns it. The finally puts the previous
            // writer back even when action throws.
            var output = new StringWriter();
            var console = Host.Output;
            Host.Output = output;
            try
            {
                action();
            }
            finally
            {
                Host.Output = console;
            }
            return output.ToString();
        }
    }

    public class BookTests : SampleBookTest
    {
        private const string Book1 = "1 - Voyage of the Moonstone";

        [Fact]
        public void BookSelectionShowsEachBooksState()
        {
            // Books 1, 2 and 4 are on disk and book 3 is not. The assertions expect book 3 offered
            // for download and book 4 shown with no status line.
            AddBook(2);
            AddBook(4);
            var hero = Hero(5);
            // This history entry is what the screen shows as "Book finished!" for book 1.
            hero.SectionHistory.Add("1-350");
            hero.CurrentBook = 2;
            DataManager.UpdateCharacterWithChildren(hero);
            StartApp();

            Host.Tap("Hero - current book: 2/5");

            string screen = Host.Render();
            Assert.Contains(Book1 + "\n Book finished!", screen);
            Assert.Contains("2 - The Buccaneers of Shadaki\n Current section 5", screen);
            Assert.Contains("3 - Mydnight's Hero\n Book is ready for download", screen);
            // Book 4's title must sit directly between the brackets around it, so no status line
            // follows it.
            Assert.Matches(@"\] 4 - Rune War\n\[", screen);
        }

        [Fact]
        public void NewBookStartsFromTheBareProfileAtCharacterCreation()
        {
            var hero = new Character("Novice");
            DataManager.InsertCharacter(hero);
            ProfileManager.CreateCheckpoint(hero, 0);
            StartApp();

            Host.Tap("Novice - series start");
            Host.Tap(Book1);

            Assert.IsType<CharacterCreationPage>(Host.Page);
            Assert.Equal((1, 0), (App.CurrentCharacter.CurrentBook, App.CurrentCharacter.CurrentSection));
            // Starting the book writes a checkpoint named by book and section, here
            // checkpoint_1_0.json.
            Assert.True(File.Exists(Path.Combine(ProfileFolder("Novice"), "checkpoint_1_0.json")));
        }

        [Fact]
        public void CurrentBookContinuesAtItsSection()
        {
            Hero(3);
            StartApp();

            Host.Tap("Hero - current book: 1/3");
            Host.Tap(Book1 + "\n Current section 3");

            Assert.Equal(3, Assert.IsType<SectionPage>(Host.Page).CurrentSection);
            Assert.Contains("You must now eat a Meal", Host.Render());
        }

        [Fact]
        public void FinishedBookRestartsFromSectionOneAndDropsTheSave()
        {
            var hero = Hero(184);
            // The save at 184 and a history reaching 1-350 make book 1 both saved and finished,
            // while the hero sits at section 0 of book 2, shown as "start".
            hero.SavedGameBookSection = "1-184";
            ProfileManager.SaveGame(hero, 184);
            hero.SectionHistory.AddRange(new[] { "1-1", "1-184", "1-350" });
            hero.CurrentBook = 2;
            hero.CurrentSection = 0;
            DataManager.UpdateCharacterWithChildren(hero);
            StartApp();

            Host.Tap("Hero - current book: 2/start");
            Host.Tap(Book1 + "\n Book finished!");
            // Answering Yes moves the hero to book 1 section 1, empties the saved section and the
            // completed books, and deletes savedgame.json, as checked below.
            Host.Answer("Restart from section 1", "Yes");

            Assert.Equal(1, Assert.IsType<SectionPage>(Host.Page).CurrentSection);
            var stored = DataManager.GetCharacterWithChildren(hero.Id);
            Assert.Equal((1, 1, ""), (stored.CurrentBook, stored.CurrentSection, stored.SavedGameBookSection));
            Assert.Empty(stored.CompletedBooksList);
            Assert.False(File.Exists(Path.Combine(ProfileFolder("Hero"), "savedgame.json")));
        }

        /// <summary>
        /// A new hero in book 1, on the character creation page as the app shows it.
        /// </summary>
        private static Character ShowCharacterCreation()
        {
            // The hero is made current before StartApp, and the creation page is then set as main
            // page directly, skipping the profile and book screens.
            var hero = new Character("Novice") { CurrentBook = 1 };
            DataManager.InsertCharacter(hero);
            App.CurrentCharacter = hero;
            StartApp();
            Application.Current.MainPage = new NavigationPage(new CharacterCreationPage());
            Host.RunUntilIdle();
            return hero;
        }

        [Fact]
        public void QuickCharacterStartsEvenWithoutTheEquipmentText()
        {
            // Removed before the app starts, so quick creation must proceed without this book
            // page.
            File.Delete(Path.Combine(PrivateFolder, "Books", "1", "equipmnt.htm"));
            var hero = ShowCharacterCreation();

            Host.Tap("QUICK CHARACTER");
            Assert.Contains("The Story So Far...", Host.Render());
            Host.Tap("NEXT");
            Host.Tap("GO TO SECTION 1");

            Assert.Equal(1, Assert.IsType<SectionPage>(Host.Page).CurrentSection);
            var stored = DataManager.GetCharacterWithChildren(hero.Id);
            Assert.Equal((32, 33, 25, 6), (stored.CombatSkillBase, stored.EnduranceBase, stored.GoldCrowns, stored.Arrows));
            Assert.Equal("Kaistar", stored.Items.Single(item => item.IsEquipped).Name);
        }

        [Fact]
        public void CustomCharacterIsCreatedFromTheBooksPagesUpToSectionOne()
        {
            var hero = ShowCharacterCreation();

            Host.Tap("CUSTOM CHARACTER");
            Assert.Contains("The Story So Far", Host.Render());
            Host.Tap("NEXT");
            Host.Tap("ROLL COMBAT SKILL");
            Host.Tap("ROLL ENDURANCE");
            Host.Tap("NEXT");
            foreach (var discipline in new[] { "Deliverance", "Grand Huntmastery", "Kai-surge", "Kai-screen", "Kai-alchemy" })
            {
                Host.Tap("Select " + discipline);
            }
            Host.Tap("NEXT");
            Host.Tap("ROLL GOLD");
            Host.Tap("Select Bow");
            Host.Tap("Select Meal");
            Host.Tap("CHOOSE KAI WEAPON");
            // The Kai weapon alert's button texts start with the weapon name, so the one beginning
            // with Kaistar is answered.
            Host.Answer(Host.Alerts.Last().Buttons.First(button => button.StartsWith("Kaistar")));
            Host.Tap("NEXT");
            Assert.Contains("Levels of Kai Training", Host.Render());
            Host.Tap("NEXT");
            Assert.Contains("Improved Disciplines", Host.Render());
            Host.Tap("NEXT");
            Host.Tap("GO TO SECTION 1");

            Assert.Equal(1, Assert.IsType<SectionPage>(Host.Page).CurrentSection);
            var stored = DataManager.GetCharacterWithChildren(hero.Id);
            Assert.Equal(5, stored.Disciplines.Count);
            Assert.Equal(new[] { "Bow", "Meal", "Kaistar" }, stored.Items.Select(item => item.Name));
            // Gold and combat skill are rolled, so only their ranges are checked: 20 to 29 crowns
            // and 25 to 34 combat skill.
            Assert.InRange(stored.GoldCrowns, 20, 29);
            Assert.InRange(stored.CombatSkillBase, 25, 34);
            Assert.True(File.Exists(Path.Combine(ProfileFolder("Novice"), "checkpoint_1_1.json")));
        }
    }
}
