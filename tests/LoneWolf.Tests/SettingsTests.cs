/*
 * Drives the app through the Host stub to check the settings page and the shop button. One test
 * toggles the settings, quits and restarts on the same private folder, and checks they were saved.
 * Another plays a section with a hidden random number table and manual curing on. A third taps the
 * shop button from three pages.
 */
using System.Linq;
using LoneWolf.Droid;
using LoneWolf.Droid.UIL.Pages;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace LoneWolf.Tests
{
    public class SettingsTests : SampleBookTest
    {
        [Fact]
        public void SettingsAreKeptAcrossRestarts()
        {
            StartApp();
            Host.Tap("VIEW SETTINGS");
            // Switch [3] starts off and disabled; the sends below turn on switches 2, 3 and 4 in
            // that order.
            Assert.Contains("[3] switch: off (disabled)", Host.Render());
            Host.Send("2");
            Host.Send("3");
            Host.Send("4");
            Host.Send("5 Serif");
            Host.Send("6 19");

            Host.Send("quit");
            // Restarting on the same PrivateFolder keeps the saved files, so the settings must be
            // read back from disk.
            Host.Start(PrivateFolder);
            StartApp();
            Host.Tap("VIEW SETTINGS");

            string screen = Host.Render();
            Assert.Contains("Use Random Number Table  [2] switch: on", screen);
            Assert.Contains("Hide Values  [3] switch: on", screen);
            Assert.Contains("Use Manual Curing  [4] switch: on", screen);
            Assert.Contains("Font Family: Serif", screen);
            Assert.Contains("Font Size: 19", screen);
            // The family is shown as "Serif" but stored lowercase.
            Assert.Equal(("serif", 19), (App.FontFamily, App.SectionFontSize));
        }

        [Fact]
        public void HiddenTableAndManualCuringChangeHowSectionsPlay()
        {
            StartApp();
            App.UseRandomNumberTable = true;
            App.HideRandomNumberTableValues = true;
            App.UseManualCuring = true;
            var hero = Hero(2);
            hero.EnduranceCurrent = 20;
            Play(hero);

            Host.Tap("USE CURING");
            // Starting at 20, one curing raises endurance to 21.
            Assert.Equal(21, hero.EnduranceCurrent);
            Host.Tap("IF YOU WOULD RATHER CUT THROUGH THE FISH MARKET, TURN TO 4.");
            Host.Tap("PICK A NUMBER");

            Assert.IsType<RandomNumberPage>(Host.Page);
            // No "[n] digit" pair may appear, since the values are hidden and shown as "*".
            Assert.DoesNotMatch(@"\[\d+\] \d", Host.Render());
            Assert.Contains("[100] *", Host.Render());
        }

        [Fact]
        public void ShopButtonsOpenTheShop()
        {
            StartApp();
            string fromProfiles = Opened(() => Host.Tap("VISIT MAGNAMUND E-SHOP"));
            App.CurrentCharacter = Hero(2);
            Application.Current.MainPage = new NavigationPage(new AppInfoPage(false));
            // Setting MainPage directly needs an idle run so the page is built before the tap.
            Host.RunUntilIdle();
            string fromAppInfo = Opened(() => Host.Tap("VISIT MAGNAMUND E-SHOP"));
            Application.Current.MainPage = new NavigationPage(new StatsOverviewPage());
            Host.RunUntilIdle();
            string fromStats = Opened(() => Host.Tap("VISIT MAGNAMUND E-SHOP"));

            Assert.All(new[] { fromProfiles, fromAppInfo, fromStats }, opened => Assert.Contains("[opens https://magnamund.com/]", opened));
        }
    }
}
