/*
 * Exercises the Character model both directly and through the items, market, selling and item cell
 * views. App.CurrentCharacter is set to a fresh hero for each test. Tests change the hero's coins,
 * items and endurance, open a page through Host, tap its buttons and answer its alerts, then check
 * the hero's state and the alerts shown. xUnit builds a new class instance per test, so _hero
 * always starts at 30 combat skill and 30 endurance in book 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoneWolf.Droid;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Droid.UIL;
using LoneWolf.Droid.UIL.Pages;
using Stubs;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace LoneWolf.Tests
{
    /// <summary>
    /// The hero: stored and read back, items through the items and market pages, coins, and the
    /// rules for room, confiscation and curing.
    /// </summary>
    public class CharacterTests : TestHost
    {
        private readonly Character _hero = new Character("Hero") { CombatSkillBase = 30, EnduranceBase = 30, EnduranceCurrent = 30, CurrentBook = 1 };

        public CharacterTests()
        {
            // The selling test pushes its modal pages onto this page through Host.Page.
            Host.Show(new ContentPage { Title = "Section" });
            // The pages opened below change App.CurrentCharacter, which the assertions read back
            // as _hero.
            App.CurrentCharacter = _hero;
        }

        private static Item Sword() => new Item("Sword", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Sword };

        private static Item Meal() => new Item("Meal", StorageType.Backpack);

        [Fact]
        public void TestHeroIsSavedAndReadBackWhole()
        {
            var built = new ProfileSelectionPage().CreateTestCharacter1(12, 3, 2);
            // The fight is added after building and stored by the update, so reading back covers
            // fights as well.
            built.Fights.Add(new Fight("Section number: 12", 20, 25) { Rounds = 3 });
            DataManager.UpdateCharacterWithChildren(built);

            var read = DataManager.GetCharacterWithChildren(built.Id);
            // The derived views asserted below (BackpackObs, EquippedWeapon, StatsModifiers,
            // CombatSkillCurrent) are checked only after LoadCharacter has run on the read hero.
            read.LoadCharacter();

            Assert.Equal(built.Items.Select(it => it.Name), read.Items.Select(it => it.Name));
            Assert.Equal(built.BackpackObs.Select(it => it.NameWithStatus), read.BackpackObs.Select(it => it.NameWithStatus));
            Assert.Equal("Sunstrike", read.EquippedWeapon.Name);
            Assert.Equal(new[] { "Test-willStay", "Current fight modifier", "(Daylight)", "Sunstrike - will stay" }, read.StatsModifiers.Select(m => m.Name));
            Assert.Equal(25, read.Fights.Single().EnemyEND);
            Assert.Equal(built.Disciplines, read.Disciplines);
            Assert.Equal(built.MasteredWeapons, read.MasteredWeapons);
            Assert.Equal(new[] { 1, 2 }, read.CompletedBooksList);
            Assert.Equal((3, 12, 5, 80, 5, 10), (read.CurrentBook, read.CurrentSection, read.GoldCrowns, read.Rens, read.Arrows, read.GoldCrownsWagered));
            // Base 40, rank 4, Sunstrike 5 with Grand Weaponmastery 5, Talisman 2 and 4 × 3.
            Assert.Equal(68, read.CombatSkillCurrent);
            Assert.Equal(12, read.BackpackCapacity);
        }

        [Fact]
        public void ItemsAreUsedEquippedAndDroppedOnTheItemsPage()
        {
            // Endurance is below maximum, so the 4-point potion shows its full effect: 20 + 4 =
            // 24.
            _hero.EnduranceCurrent = 20;
            _hero.AddItemRange(new List<Item> { Item.CreateHealingPotion(0, "Potion of Laumspur", 4), Sword(), new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe } });
            Host.Show(new NavigationPage(new ItemsPage()));

            Host.Tap("Use");
            Assert.Equal(24, _hero.EnduranceCurrent);
            Assert.Empty(_hero.BackpackObs);

            Host.Tap("Weapons");
            Assert.Equal("Sword", _hero.EquippedWeapon.Name);
            Host.Tap("Unequip");
            Assert.Null(_hero.EquippedWeapon);
            // After unequipping, both weapon rows offer Equip. The second one is the axe.
            Host.Tap("Equip", 2);
            Assert.Equal("Axe", _hero.EquippedWeapon.Name);

            // Dropping the equipped axe after Yes leaves only the sword, still unequipped.
            Host.Tap("Drop", 2);
            Host.Answer("Yes");
            Assert.Equal(new[] { "Sword" }, _hero.WeaponsObs.Select(it => it.Name));
            Assert.Null(_hero.EquippedWeapon);
        }

        [Fact]
        public void ReusedItemRowOffersToEquipTheWeaponItShowsNow()
        {
            var axe = new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe };
            _hero.AddItemRange(new List<Item> { Sword(), axe });
            _hero.EquipWeapon(_hero.WeaponsObs[0]);
            var cell = new ItemCell(new SfListView { ItemsSource = _hero.WeaponsObs });
            // The action button is the last Button in the cell's first row.
            var actionButton = ((StackLayout)((StackLayout)cell.View).Children[0]).Children.OfType<Button>().Last();

            cell.BindingContext = _hero.WeaponsObs[0];
            Assert.Equal("Unequip", actionButton.Text);
            // The cell is rebound from the equipped sword to the axe without being rebuilt. The
            // click must act on the axe, so after the one alert the sword stays equipped and the
            // button reads Equip.
            cell.BindingContext = axe;
            actionButton.SendClicked();
            Host.Answer("OK");

            Assert.Equal("Equip", actionButton.Text);
            Assert.Equal("Sword", _hero.EquippedWeapon.Name);
        }

        [Fact]
        public void MarketRefusesAnItemWithoutRoomAndTakesNoPayment()
        {
            _hero.GoldCrowns = 10;
            // Seven meals leave one of eight slots free, so the size 2 blanket does not fit but
            // the rope does.
            _hero.AddItemRange(Enumerable.Range(0, 7).Select(i => Meal()).ToList());
            var closed = new TaskCompletionSource<bool>();
            var items = new List<Item> { new Item("Blanket", StorageType.Backpack) { Size = 2, Price = 2 }, new Item("Rope", StorageType.Backpack) { Price = 3 } };
            Host.Show(new NavigationPage(new MarketPage(closed, items, null, true, null)));

            Host.Tap("2 Gold");
            Host.Answer("OK");
            Host.Tap("3 Gold");

            Assert.Equal("You are carrying the maximum number of backpack items (8)", Host.Alerts.Single().Message);
            Assert.Equal(new[] { "Meal", "Rope" }, _hero.BackpackObs.Select(it => it.Name).Distinct());
            // Only the rope's 3 crowns were paid: 10 − 3 = 7.
            Assert.Equal(7, _hero.GoldCrowns);
        }

        [Fact]
        public void MarketButtonsFollowTheRoomForArrowsAndTheCoinsLeft()
        {
            _hero.GoldCrowns = 3;
            _hero.AddItem(Item.CreateQuiver());
            _hero.Arrows = 6;
            var closed = new TaskCompletionSource<bool>();
            var items = new List<Item> { new Item("Rope", StorageType.Backpack) { Price = 2 }, new Item("Blanket", StorageType.Backpack) { Price = 4 } };
            // With six arrows the extra arrow is refused, while at five one more fits. It costs 1
            // crown and lowers the remaining count from 3 to 2.
            Host.Show(new NavigationPage(new MarketPage(closed, items, new List<int> { 3, 1 }, true, null, 2)));

            Host.Tap("1 Gold (3 remaining)");
            Host.Answer("OK");
            Assert.Equal("Not enough space", Host.Alerts.Single().Title);
            _hero.Arrows = 5;
            Host.Tap("1 Gold (3 remaining)");
            Assert.Equal((6, 2), (_hero.Arrows, _hero.GoldCrowns));
            Host.Tap("2 Gold");

            // The last coins went on the rope: neither the blanket nor another arrow can be paid.
            Assert.Equal(0, _hero.GoldCrowns);
            Assert.Contains("4 Gold (disabled)", Host.Render());
            Assert.Contains("1 Gold (2 remaining) (disabled)", Host.Render());
        }

        [Fact]
        public void SellingPageClosesOnceWhenReturnIsTappedTwice()
        {
            _hero.AddItemRange(new List<Item> { Meal(), Sword() });
            var closed = new TaskCompletionSource<bool>();
            var prices = new Dictionary<StorageType, int> { { StorageType.Backpack, 2 }, { StorageType.Weapon, 5 } };
            var page = new ItemRemovalPage(_hero.Items.ToList(), null, prices, null, closed, CurrencyTypes.GoldCrowns, false);
            // The market page sits under the selling page, so one close returns to it. A second
            // pop would remove Market too.
            Host.Page.Navigation.PushModalAsync(new ContentPage { Title = "Market" });
            Host.Page.Navigation.PushModalAsync(page);
            Host.RunUntilIdle();

            // Only the sword is sold, at the weapon price of 5.
            Host.Tap("SELL FOR 5 Gold");
            var returnButton = ((StackLayout)((ScrollView)page.Content).Content).Children.OfType<Button>().Single(button => button.Text == "RETURN");
            // Clicked twice, yet the closing task completes once, Market stays on top and nothing
            // more is sold.
            returnButton.SendClicked();
            returnButton.SendClicked();
            Host.RunUntilIdle();

            Assert.Equal(TaskStatus.RanToCompletion, closed.Task.Status);
            Assert.Equal("Market", Host.Page.Title);
            Assert.Equal(5, _hero.GoldCrowns);
            Assert.Equal(new[] { "Meal" }, _hero.Items.Select(item => item.Name));
        }

        [Fact]
        public void BackpackRoomCountsItemSizes()
        {
            _hero.AddItemRange(Enumerable.Range(0, 7).Select(i => Meal()).ToList());

            // A size 2 blanket would need 9 of 8 slots and is refused. One more meal fills the
            // eighth slot, and a size 0 key still fits.
            Assert.False(_hero.AddItem(new Item("Blanket", StorageType.Backpack) { Size = 2 }));
            Assert.True(_hero.AddItem(Meal()));
            Assert.False(_hero.AddItem(Meal()));
            Assert.True(_hero.AddItem(new Item("Iron Key", StorageType.Backpack) { Size = 0 }));
            // Once the bag of holding is added, the blanket fits. The bag itself is not among the
            // ten backpack entries (8 meals, the key, the blanket).
            Assert.True(_hero.AddItem(Item.CreateDrodarinBagOfHolding()));
            Assert.True(_hero.AddItem(new Item("Blanket", StorageType.Backpack) { Size = 2 }));
            Assert.Equal(10, _hero.BackpackObs.Count);
        }

        [Fact]
        public void MarketPaymentIsConvertedIntoTheChosenCurrency()
        {
            _hero.GoldCrowns = 2;
            _hero.Lunes = 20;
            var closed = new TaskCompletionSource<bool>();
            var items = new List<Item> { new Item("Rope", StorageType.Backpack) { Price = 3 } };
            Host.Show(new NavigationPage(new MarketPage(closed, items, null, true, null, 0, null, new List<CurrencyTypes> { CurrencyTypes.GoldCrowns, CurrencyTypes.Lunes })));

            // Two crowns cannot pay 3, so only Lunes are offered, at 4 Lunes a crown.
            Host.Tap("12 Lunes");

            // 12 Lunes = 3 × 4, which leaves 20 − 12 = 8 Lunes with the crowns untouched.
            Assert.Equal((2, 8), (_hero.GoldCrowns, _hero.Lunes));
            Assert.True(_hero.HasItem("Rope"));
        }

        [Fact]
        public void BeltPouchThrowsAwayCoinsThatDoNotFit()
        {
            _hero.ChangeCoinsAmmount(45, CurrencyTypes.GoldCrowns);
            // Ten Rens take a crown's room: only 50 of the 80 fit.
            _hero.ChangeCoinsAmmount(80, CurrencyTypes.Rens);
            // Trace: 45 crowns plus 50 Rens (5 crowns' room) fill the 50-crown pouch before this
            // crown. The converted −2 crowns take 20 Rens, leaving 30, and −50 crowns stops at 0.
            // Room left: 50 − 0 − 30/10 = 47.
            _hero.ChangeCoinsAmmount(1, CurrencyTypes.GoldCrowns);
            _hero.ChangeCoinsAmmountConvert(-2, CurrencyTypes.Rens);
            _hero.ChangeCoinsAmmount(-50, CurrencyTypes.GoldCrowns);

            Assert.Equal((0, 30), (_hero.GoldCrowns, _hero.Rens));
            Assert.Equal(47, _hero.BeltPouchSpaceRemaining);
        }

        [Fact]
        public void ConfiscatedItemsGiveNoBonusUntilGivenBack()
        {
            _hero.Disciplines.AddRange(new[] { Disciplines.GrandWeaponmastery, Disciplines.Deliverance, Disciplines.KaiSurge, Disciplines.KaiScreen, Disciplines.Herbmastery });
            _hero.MasteredWeapons.Add(WeaponType.Sword);
            _hero.AddItemRange(new List<Item> { Sword(), Meal(), new Item("Talisman of Defiance", StorageType.Special, null, 2) });
            // Confiscating everything but Special items drops combat skill by 5, from 37 to 32, so
            // the sword's bonus no longer counts.
            Assert.Equal(37, _hero.CombatSkillCurrent);

            _hero.ConfiscateItems(_hero.Items.Where(it => it.StorageType != StorageType.Special).ToList());

            Assert.Equal(32, _hero.CombatSkillCurrent);
            Assert.Null(_hero.EquippedWeapon);
            Assert.Empty(_hero.WeaponsObs);
            Assert.False(_hero.HasItem("Meal"));
            // The spear taken during confiscation ends up equipped, as checked after the return.
            Assert.True(_hero.AddItem(Item.CreateChaiSpear()));

            _hero.RetrieveConfiscatedItems();

            // The spear taken meanwhile stays in hand, so the sword comes back unequipped.
            Assert.Equal("Chai Spear", _hero.EquippedWeapon.Name);
            // Returned items come after those taken in the meantime.
            Assert.Equal(new[] { "Chai Spear", "Sword" }, _hero.WeaponsObs.Select(it => it.Name));
            Assert.True(_hero.HasItem("Meal"));
        }

        [Fact]
        public void CuringRestoresAtMostTenPointsAnAdventure()
        {
            _hero.EnduranceCurrent = 5;
            for (int i = 0; i < 12; i++)
            {
                // Twelve calls add only ten points, so CuredPoints stops at 10.
                _hero.TryCuring();
            }
            Assert.Equal((15, 10), (_hero.EnduranceCurrent, _hero.CuredPoints));

            // ResetCharacter lets curing work again. A hero one point below 30 is cured once and
            // then refused at maximum, and a hero at 0 endurance is refused.
            _hero.ResetCharacter();
            _hero.EnduranceCurrent = 29;
            Assert.True(_hero.TryCuring());
            Assert.False(_hero.TryCuring());
            _hero.EnduranceCurrent = 0;
            Assert.False(_hero.TryCuring());
        }
    }
}
