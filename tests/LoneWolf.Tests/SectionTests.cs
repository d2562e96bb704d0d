/*
 * Plays the sample book through SectionPage with one profile, created at book 1 by the
 * constructor, which each test moves to a section. Tests tap choices and actions by their text,
 * then check the section reached, the history, the items, the gold and the stored character. Other
 * tests open the pages reachable from a section or its menu, check what they render and the alerts
 * they raise, and check where navigation ends. Waits for asynchronous results go through RunUntil.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
    /// Playing the sample book: sections, their actions, the pages they open and the in-game menu.
    /// </summary>
    public class SectionTests : SampleBookTest
    {
        /// <summary>
        /// Created after StartApp by the constructor with Hero(2). Its items, fights and gold carry
        /// across PlayAt calls within a test.
        /// </summary>
        private readonly Character _hero;

        public SectionTests()
        {
            StartApp();
            _hero = Hero(2);
        }

        /// <summary>
        /// Fails the test unless the top page is a SectionPage, then gives the section that page
        /// shows.
        /// </summary>
        private static int Section => Assert.IsType<SectionPage>(Host.Page).CurrentSection;

        /// <summary>
        /// The section is set before Play so the page opens there. Everything else the character
        /// holds is kept, which is how the dagger taken at 184 reaches the fight at 6.
        /// </summary>
        private void PlayAt(int section)
        {
            _hero.CurrentSection = section;
            Play(_hero);
        }

        [Fact]
        public void SectionsAreReadAndChoicesFollowed()
        {
            // With the table on, the number is chosen by tapping it; 9 is tapped below, and the
            // page shows "9 (9)".
            App.UseRandomNumberTable = true;
            PlayAt(1);

            Assert.Contains("image: " + Path.Combine(PrivateFolder, "Books", "1", "ill1.png"), Host.Render());
            // Leaving the inn is refused until the Moonstone is recorded, so this first tap
            // throws.
            Assert.Throws<InputException>(() => Host.Tap("WHEN YOU ARE READY TO LEAVE THE INN, TURN TO 2."));
            Host.Tap("RECORD THE MOONSTONE");
            Host.Tap("WHEN YOU ARE READY TO LEAVE THE INN, TURN TO 2.");
            Host.Tap("IF YOU WOULD RATHER CUT THROUGH THE FISH MARKET, TURN TO 4.");
            Host.Tap("PICK A NUMBER");
            Host.Tap("9");
            RunUntil(() => Host.Render().Contains("9 (9)"));
            // The number 9 is 5 or higher, so this is the branch taken, and it leads to 184.
            Host.Tap("IF IT IS 5 OR HIGHER, TURN TO 184.");
            Host.Tap("KEEP THE DAGGER");
            Host.Tap("COLLECT 9 GOLD CROWNS");

            Assert.Equal(184, Section);
            // The history holds, in order, the book-section of each section left; 184, the current
            // one, is not in it yet.
            Assert.Equal(new[] { "1-1", "1-2", "1-4" }, _hero.SectionHistory);
            Assert.Equal(new[] { "Meal", "Moonstone", "Dagger" }, _hero.Items.Select(item => item.Name));
            Assert.Equal(9, _hero.GoldCrowns);
            // The new section is also written to the database, not only to the character in
            // memory.
            Assert.Equal(184, DataManager.GetCharacterWithChildren(_hero.Id).CurrentSection);
        }

        [Fact]
        public void SectionButtonsOpenStatsItemsMapAndMenu()
        {
            PlayAt(2);

            Host.Tap("Stats");
            Assert.IsType<StatsPage>(Host.Page);
            Host.Send("back");
            Host.Tap("Items");
            Assert.IsType<ItemsPage>(Host.Page);
            Host.Send("back");
            Host.Tap("Map");
            Assert.Contains("image: " + Path.Combine(PrivateFolder, "Books", "1", "map.png"), Host.Render());
            Host.Send("back");
            Host.Tap("Menu");
            // The return option closes the menu alert and leaves the page at section 2.
            Host.Answer("Return to section page");

            Assert.Equal("MENU", Host.Alerts.Single().Title);
            Assert.Equal(2, Section);
        }

        [Fact]
        public void MealAndFightOpenTheWayOn()
        {
            PlayAt(3);

            Host.Tap("EAT A MEAL");
            // The meal sheet is answered with the backpack's Meal, which empties the backpack, as
            // asserted at the end.
            Host.Answer("Meal");
            Host.Tap("WHEN YOU HAVE RESTED, WALK ON TOWARDS THE QUAYS AND TURN TO 6.");
            // The branch for winning is refused until the fight has been won.
            Assert.Throws<InputException>(() => Host.Tap("IF YOU WIN THE FIGHT, TURN TO 184."));
            Host.Tap("FIGHT");
            // The meal sheet is already one alert, so a count above one means the fight raised an
            // alert of its own. Each pass waits for that or for the round button, and taps the
            // button only while the meal sheet is the sole alert.
            while (!Host.Alerts.Any(alert => alert.Title == "Victory"))
            {
                RunUntil(() => Host.Alerts.Count > 1 || Host.Render().Contains("] Execute round\n"));
                if (Host.Alerts.Count == 1)
                {
                    Host.Tap("Execute round");
                }
            }
            // Closes the victory alert, which returns to the section page so the win branch can be
            // tapped.
            Host.Answer("Return to section page");
            Host.Tap("IF YOU WIN THE FIGHT, TURN TO 184.");

            Assert.Equal(184, Section);
            Assert.Empty(_hero.BackpackObs);
            // The enemy ends at or below zero EnemyEND, while the hero survives with 1 to 30
            // endurance.
            Assert.True(_hero.Fights.Single().EnemyEND <= 0);
            Assert.InRange(_hero.EnduranceCurrent, 1, 30);
        }

        [Fact]
        public void DaggerKeptAtSection184IsOfferedAndHeldInTheFight()
        {
            PlayAt(184);
            // The dagger is kept at 184, then the hero moves to 6 with it for the Dock Thief
            // fight.
            Host.Tap("KEEP THE DAGGER");
            PlayAt(6);
            Host.Tap("FIGHT");
            Host.Tap("Change Weapon");
            Host.Answer("Dagger");
            Host.Tap("Execute round");
            // Waits for the first round's row, a number followed by a bracket, under the random
            // number and Dock Thief header.
            RunUntil(() => Regex.IsMatch(Host.Render(), @"Random Number  Dock Thief\n\d+ \("));

            // The weapon sheet offers exactly two choices, the kept dagger and empty-handed.
            Assert.Equal(new[] { "Dagger", "Empty-handed" }, Host.Alerts.Single(alert => alert.Title == "Change weapon").Buttons);
            Assert.Equal("Dagger", _hero.EquippedWeapon?.Name);
        }

        [Fact]
        public void ItemsPageDescribesATappedItemAndKeepsTheDraggedOrder()
        {
            _hero.AddItem(new Item("Rope", StorageType.Backpack));
            // The backpack now holds Meal, Rope and the potion at positions 1 to 3, so row 3 below
            // is the potion.
            _hero.AddItem(Item.CreateHealingPotion(0, "Potion of Laumspur", 4));
            PlayAt(2);

            Host.Tap("Items");
            Host.Send("row 3");
            Host.Answer("Return");
            // Moving row 3 to row 1 gives the potion position 1 and shifts Meal to 2 and Rope to
            // 3.
            Host.Send("drag 3 1");
            // Polled, because the order is only checked once the potion holds position 1.
            RunUntil(() => _hero.BackpackObs[0].Position == 1 && _hero.BackpackObs[0].Name == "Potion of Laumspur");

            // The only alert came from tapping row 3; it is titled with the potion's name and
            // closed with Return.
            Assert.Equal("Potion of Laumspur", Host.Alerts.Single().Title);
            Assert.Equal(new[] { ("Potion of Laumspur", 1), ("Meal", 2), ("Rope", 3) }, _hero.BackpackObs.Select(item => (item.Name, item.Position)));
        }

        [Fact]
        public void StatsShowTheModifiersAndTheOverviewTheScores()
        {
            PlayAt(2);
            Host.Tap("Stats");
            // Sending "1" on the stats page raises the combat skill modifiers alert closed below.
            Host.Send("1");
            Host.Answer("Return");
            Assert.Equal("CS modifiers", Host.Alerts.Single().Title);

            // VIEW STATS is on the book selection page, so the current character is set by hand
            // and that page becomes the main page.
            App.CurrentCharacter = _hero;
            Application.Current.MainPage = new NavigationPage(new BookSelectionPage());
            Host.Tap("VIEW STATS");

            Assert.IsType<StatsOverviewPage>(Host.Page);
            // The overview reports this profile's base combat skill as 30.
            Assert.Contains("Base Combat Skill: 30", Host.Render());
        }

        [Fact]
        public void RiddleShowsTheKaiLevelsAndItsAnswerLeadsOn()
        {
            PlayAt(2);
            // Section 174 is where the riddle action is found.
            Host.Tap("IF YOU WANT TO ASK THE OLD WATCHMAN AT THE CORNER FOR THE QUICKEST WAY, TURN TO 174.");
            Host.Tap("ANSWER THE RIDDLE");

            Host.Tap("VIEW KAI LEVELS");
            Assert.Contains("Levels of Kai Training", Host.Render());
            Assert.Contains("1. Kai Grand Master Senior - 4", Host.Render());
            Host.Send("back");
            // Typing the answer 125 leads the section page on to section 125.
            Host.Type("125");

            Assert.Equal(125, Section);
        }

        [Fact]
        public void TimedRiddleClosesWithThePageOpenOnItWhenTheTimeIsUp()
        {
            PlayAt(2);
            var sectionPage = Assert.IsType<SectionPage>(Host.Page);
            // A timed riddle is pushed straight over the section page, which is passed in as the
            // page the riddle returns to.
            sectionPage.Navigation.PushModalAsync(new RiddlePage("How many gates has the city?", true, 2, sectionPage, 23, null));
            Host.RunUntilIdle();

            Host.Tap("VIEW KAI LEVELS");
            // When time runs out, the riddle closes along with the Kai levels page opened over it,
            // so the section page is back on top.
            RunUntil(() => !(Host.Page is KaiLevelsPage));

            Assert.Same(sectionPage, Host.Page);
        }

        [Fact]
        public void CombatRulesShowTheResultsTable()
        {
            PlayAt(2);
            Host.Tap("Menu");
            Host.Answer("Combat rules");
            Host.Tap("COMBAT RESULTS TABLE");

            Assert.Equal("Combat results table", Host.Page.Title);
            // The table image comes from a stream, and its path names a manifest resource in the
            // App assembly.
            Assert.Contains("image: (stream)", Host.Render());
            Assert.NotNull(typeof(App).Assembly.GetManifestResourceStream(CombatRulesPage.GetCombatResultsPath()));
        }

        [Fact]
        public void AppInfoOpensItsWebSites()
        {
            PlayAt(2);
            Host.Tap("Menu");
            Host.Answer("App info");

            // Opened collects what the taps open, so both sites are checked while the app info
            // page stays on top.
            string opened = Opened(() =>
            {
                Host.Tap("VISIT NEW ORDER WEBSITE");
                Host.Tap("VISIT PROJECT AON WEBSITE");
            });

            Assert.IsType<AppInfoPage>(Host.Page);
            Assert.Contains("[opens http://lonewolf-neworder.com/]", opened);
            Assert.Contains("[opens https://www.projectaon.org/]", opened);
        }

        [Fact]
        public void RestartsGoBackToTheBooksCheckpoints()
        {
            _hero.AddItem(new Item("Rope", StorageType.Backpack));
            // A saved game at 1-3, with Rope added to the backpack, which both restarts must throw
            // away.
            _hero.SavedGameBookSection = "1-3";
            ProfileManager.SaveGame(_hero, 3);
            PlayAt(3);

            Host.Tap("Menu");
            // Restarting from the first section reloads the book's checkpoint, so only the Meal
            // remains and the saved section is cleared.
            Host.Answer("Restart current book from the first section", "Yes");
            Assert.Equal(1, Section);
            Assert.Equal(new[] { "Meal" }, _hero.Items.Select(item => item.Name));
            Assert.Equal("", _hero.SavedGameBookSection);

            Host.Tap("Menu");
            // Restarting from the beginning goes to character creation, empties the items and
            // removes savedgame.json from the profile folder.
            Host.Answer("Restart current book from the beginning", "Yes");
            Assert.IsType<CharacterCreationPage>(Host.Page);
            Assert.Empty(_hero.Items);
            Assert.False(File.Exists(Path.Combine(ProfileFolder("Hero"), "savedgame.json")));
        }

        [Fact]
        public void SavedGameIsLoadedBack()
        {
            PlayAt(2);
            Host.Tap("Menu");
            // The game is saved at section 2 while the Meal is still held, before it is eaten at
            // section 3.
            Host.Answer("Save game");
            Host.Tap("IF YOU WISH TO FOLLOW THE HARBOUR ROAD, TURN TO 3.");
            Host.Tap("EAT A MEAL");
            Host.Answer("Meal");
            Assert.Empty(_hero.Items);

            Host.Tap("Menu");
            // The load option is labelled with the saved book-section, 1-2. Loading brings back
            // section 2 and the Meal, and stores the section.
            Host.Answer("Load game (1-2)", "Yes");

            Assert.Equal(2, Section);
            Assert.Equal(new[] { "Meal" }, _hero.Items.Select(item => item.Name));
            Assert.Equal(2, DataManager.GetCharacterWithChildren(_hero.Id).CurrentSection);
        }

        [Fact]
        public void MenuOpensSettingsWorldMapAndMainMenu()
        {
            PlayAt(2);
            Host.Tap("Menu");
            Host.Answer("Settings");
            // The 22 sent here is the value App.SectionFontSize holds at the end.
            Host.Send("6 22");
            Host.Send("back");
            string opened = Opened(() =>
            {
                Host.Tap("Menu");
                Host.Answer("World map (website)");
            });
            Host.Tap("Menu");
            // Main menu leaves the book for the profile list.
            Host.Answer("Main menu");

            Assert.Equal(22, App.SectionFontSize);
            Assert.Contains("[opens http://worldmap.example/Hosted/Magnamund.png]", opened);
            Assert.IsType<ProfileSelectionPage>(Host.Page);
        }
    }
}
