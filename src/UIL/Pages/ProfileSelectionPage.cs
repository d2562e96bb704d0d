/*
 * Builds the start screen, which lists every saved profile as a button and adds buttons to create
 * a profile, open settings and visit an external shop site. The constructor reads all characters
 * once through DataManager, sorts them by name and adds one LoadProfileButton per character. The
 * list therefore shows the database as it was when the page was built. Clicking a profile loads
 * that character by its Id, stores it in App.CurrentCharacter and App.CurrentId, and only then
 * pushes the book selection page. The public CreateTestCharacter methods each build, save and
 * checkpoint a fixed character for a given book, section and number of finished books.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.UIL.Buttons;
using LoneWolf.Droid.UIL.Controls;
using LoneWolf.Droid.DL;
using LoneWolf.Droid.Helpers;
using System.ComponentModel;

namespace LoneWolf.Droid.UIL.Pages
{
    /// <summary>
    /// Root page of the profile flow. It holds no fields; all state it hands on goes through
    /// App.CurrentCharacter, App.CurrentId and the database.
    /// </summary>
    public class ProfileSelectionPage : ContentPage
    {
        /// <summary>
        /// Builds the whole view tree in one pass. The order of the Children.Add calls is the order
        /// shown on screen: the two title labels, the shop button, the prompt, one button per
        /// profile, then the create and settings buttons.
        /// </summary>
        public ProfileSelectionPage()
        {
            this.Title = " Lone Wolf - New Order";
            // Equal 20-unit padding on all four sides keeps the scrolled content off the screen
            // edges.
            this.Padding = new Thickness(20, 20, 20, 20);

            var titleLabel = new Label
            {
                Text = "LONE WOLF",
                FontSize = 45.0,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var subtitleLabel = new Label
            {
                Text = "NEW ORDER",
                FontSize = 45.0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            var visitShopButton = new ButtonWithPadding
            {
                Text = "VISIT MAGNAMUND E-SHOP",
                IsEnabled = true
            };

            // Opens the site in the external browser through WebSiteHelper; nothing on this page
            // changes and no navigation happens.
            visitShopButton.Clicked += (s, e) =>
            {
                WebSiteHelper.OpenWebSite("https://magnamund.com");
            };

            var selectProfileLabel = new Label
            {
                Text = "Please select a profile:",
                FontSize = 30.0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            // Read once, at construction. A profile created or changed later appears only when a
            // new instance of this page is built.
            List<Character> listOfCharacters = DataManager.GetAllCharactersWithChildren();
            // A transparent background lets the page background show behind the scrolled buttons.
            var scrollView = new ScrollView {BackgroundColor = Color.Transparent};
            // All widgets go into this one vertical stack, spaced 15 units apart, which becomes
            // the scroll view's content.
            var stackLayout = new StackLayout
            {
                Spacing = 15
            };

            stackLayout.Children.Add(titleLabel);
            stackLayout.Children.Add(subtitleLabel);
            stackLayout.Children.Add(visitShopButton);
            stackLayout.Children.Add(selectProfileLabel);

            
            #region Board

            // Profiles are shown in alphabetical order of Name, using the default string comparer.
            // An empty list adds no profile buttons, and only the create and settings buttons
            // appear below the prompt.
            foreach (Character character in listOfCharacters.OrderBy(ch => ch.Name))
            {
                // Default label. For Name "Lone Wolf1", CurrentBook 3 and CurrentSection 0 it
                // reads "Lone Wolf1 - current book: 3/start". With CurrentSection 120 it reads
                // "Lone Wolf1 - current book: 3/120".
                string buttonTextForEachExistingProfile = string.Format("{0} - current book: {1}/{2}", character.Name, character.CurrentBook, character.CurrentSection == 0 ? "start" : character.CurrentSection.ToString());
                // A character whose book and section are both 0 has not begun any book, so the
                // default label is replaced. "Lone Wolf1" then shows "Lone Wolf1 - series start".
                // A book of 0 with a nonzero section keeps the default format.
                if(character.CurrentBook == 0 && character.CurrentSection == 0)
                {
                    buttonTextForEachExistingProfile = character.Name + " - series start";
                }
                // The button carries the character Id. LoadProfile_Clicked reads it back from the
                // sender, because the shared handler has no other way to tell which profile was
                // chosen.
                LoadProfileButton loadProfileButton = new LoadProfileButton(character.Id) { Text = buttonTextForEachExistingProfile };
                // Every profile button shares one handler rather than capturing the character in a
                // lambda.
                loadProfileButton.Clicked += LoadProfile_Clicked;
                stackLayout.Children.Add(loadProfileButton);
            }
            var createProfileButton = new ButtonWithPadding
            {
                Text = "CREATE NEW PROFILE",
                BackgroundColor = Color.Green
            };
            // Attached as a named method so the handler can disable the button while navigation is
            // in progress.
            createProfileButton.Clicked += CreateNewProfile_Clicked;
            stackLayout.Children.Add(createProfileButton);

            // FillAndExpand stretches this button across the stack's width; the hex colour is an
            // orange background.
            var viewSettingsButton = new ButtonWithPadding()
            {
                Text = "VIEW SETTINGS",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("FF6A00")
            };
            // Navigates through the application's MainPage rather than this page's own Navigation
            // property, and passes null to the SettingsPage constructor. The push is not awaited,
            // and the button is never disabled.
            viewSettingsButton.Clicked += (o, s) =>
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new SettingsPage(null));
            };

            stackLayout.Children.Add(viewSettingsButton);

            #endregion

            // Wrapping the stack in a ScrollView keeps the bottom buttons reachable when there are
            // many profiles.
            scrollView.Content = stackLayout;

            this.Content = scrollView;

        }

        /// <summary>
        /// Disables the clicked button before awaiting the push, so repeated taps during the
        /// transition cannot push several creation pages. It assumes the sender is a Button; any
        /// other sender makes the cast null and the next line throws.
        /// </summary>
        async void CreateNewProfile_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.IsEnabled = false;
            await Navigation.PushAsync(new ProfileCreationPage());
            // PushAsync completes once the new page is shown, not when it is closed. The button is
            // therefore re-enabled while the creation page is on top, ready for when the user
            // comes back.
            button.IsEnabled = true;
        }

        /// <summary>
        /// Loads the selected profile and makes it the app-wide current character before any book
        /// page exists. The sender must be a LoadProfileButton, because its CharacterId drives the
        /// lookup.
        /// </summary>
        async void LoadProfile_Clicked(object sender, EventArgs e)
        {
            LoadProfileButton button = sender as LoadProfileButton;
            // Disabled for the duration of the load and the push, so a second tap cannot load and
            // push twice.
            button.IsEnabled = false;

            // The character is read fresh from the database by Id, not taken from the list built
            // in the constructor, so changes saved since then are picked up.
            Character loadedCharacter = DataManager.GetCharacterWithChildren(button.CharacterId);
            loadedCharacter.LoadCharacter();
            // Set before BookSelectionPage is constructed, so any code that reads
            // App.CurrentCharacter or App.CurrentId while that page is built sees this profile.
            App.CurrentCharacter = loadedCharacter;
            App.CurrentId = button.CharacterId;
            // SetCorrectItemSizes runs only for characters whose ItemsSizeCheckDone flag is still
            // false. Each test character below sets the flag to true at creation, so this step is
            // skipped for them.
            if (!loadedCharacter.ItemsSizeCheckDone)
            {
                loadedCharacter.SetCorrectItemSizes();
            }

            await Navigation.PushAsync(new BookSelectionPage());

            // Re-enabled after the push completes, while BookSelectionPage is on top, so the
            // button works again when the user navigates back.
            button.IsEnabled = true;


        }
#region TestCharacters
        /// <summary>
        /// Creates "Lone Wolf1", the most heavily equipped test profile, and saves it. The steps
        /// follow the sequence shared by every test method: insert, checkpoint 0, fill in
        /// disciplines, weapons, items and stats, set position and history, update, checkpoint 1.
        /// Unlike the other six methods it does not open a LoneWolfDatabase block around this work.
        /// </summary>
        public Character CreateTestCharacter1(int sectionNumber, int bookNumber, int booksFinished)
        {
                    Character testCharacter = new Character("Lone Wolf1");
                    // Set before the first insert, so LoadProfile_Clicked never runs
                    // SetCorrectItemSizes on this character.
                    testCharacter.ItemsSizeCheckDone = true;
                    // The character is inserted while still empty, and a checkpoint numbered 0 is
                    // taken. The filled-in state is written later by UpdateCharacterWithChildren
                    // and checkpointed as 1.
                    DataManager.InsertCharacter(testCharacter);
                    ProfileManager.CreateCheckpoint(testCharacter, 0);
                    testCharacter.Disciplines.Add(Disciplines.Assimilance);
                    testCharacter.Disciplines.Add(Disciplines.Deliverance);
                    testCharacter.Disciplines.Add(Disciplines.KaiAlchemy);
                    testCharacter.Disciplines.Add(Disciplines.MagiMagic);
                    testCharacter.Disciplines.Add(Disciplines.GrandHuntmastery);
                    testCharacter.Disciplines.Add(Disciplines.KaiSurge);
                    testCharacter.Disciplines.Add(Disciplines.GrandWeaponmastery);
                    testCharacter.Disciplines.Add(Disciplines.GrandNexus);
                    testCharacter.Disciplines.Add(Disciplines.Elementalism);
                    testCharacter.MasteredWeapons.AddRange(new List<WeaponType>() { WeaponType.Axe, WeaponType.Sword, WeaponType.Dagger, WeaponType.Mace, WeaponType.Bow });
                    // First returns the earliest Kai weapon whose KaiWeaponType is Daylight and
                    // throws if none exists. The same object is added to the item list and then
                    // passed to EquipWeapon.
                    Item sword = EquipmentHelper.GetKaiWeapons().First(w => w.KaiWeaponType == FightType.Daylight);
                    // The list holds two "Jug of Vinegar" items that differ only in Size (0 and
                    // 2), plus several items built by Item factory methods alongside plain
                    // constructors.
                    var loadedItems = new List<Item>
                        {
                            new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                            Item.CreateDrodarinBagOfHolding(),
                            new Item("Talisman of Defiance", StorageType.Special, null, 2) { Description = "Adds +2 to COMBAT SKILL.", Size = 0},
                            new Item("Eye of Lhaz", StorageType.Special),
                            Item.CreatePotionOfKarmo(12),
                            new Item("Meal", StorageType.Backpack),
                            Item.CreateObhantor(),
                            Item.CreateHealingPotion(),
                            Item.CreateQuiver(0),
                            Item.CreateCombatSkillPotion(),
                            sword,
                            Item.CreateMealOfGnalia(),
                            Item.CreateBlackAmulet(),
                            new Item("Jug of Vinegar", StorageType.Backpack) { Size = 0},
                            new Item("Jug of Vinegar", StorageType.Backpack) { Size = 2},
                            Item.CreateArmourOfLife(),
                        };
                    // Arrows are added to whatever count the new Character already has, before the
                    // items are added.
                    testCharacter.Arrows += 5;
                    testCharacter.AddItemRange(items: loadedItems);

                    testCharacter.EquipWeapon(sword);
                    testCharacter.CombatSkillBase = 40;
                    testCharacter.EnduranceBase = 1000;
                    // EnduranceBase is 1000, so current endurance becomes 1000 - 10 = 990.
                    testCharacter.EnduranceCurrent = testCharacter.EnduranceBase - 10;
                    testCharacter.ChangeCoinsAmmount(5, CurrencyTypes.GoldCrowns);
                    testCharacter.ChangeCoinsAmmount(80, CurrencyTypes.Rens);
                    
                    // Position comes from the caller; a book and section of 0 would make the
                    // profile list show "series start".
                    testCharacter.CurrentSection = sectionNumber; 
                    testCharacter.CurrentBook = bookNumber; 

             

                    // Four combat-skill modifiers of +3 each are added with the flag set to true.
                    // The return value of TryAddStatsModifier is ignored.
                    testCharacter.TryAddStatsModifier(new StatsModifier("Test-willStay", "CS", 3), true);
                    testCharacter.TryAddStatsModifier(new StatsModifier("Current fight modifier", "CS", 3), true);
                    testCharacter.TryAddStatsModifier(new StatsModifier("(Daylight)", "CS", 3), true);
                    testCharacter.TryAddStatsModifier(new StatsModifier("Sunstrike - will stay", "CS", 3), true);
                    testCharacter.GoldCrownsWagered = 10;
                    // One history entry per finished book, numbered from 1. For booksFinished 3
                    // the entries are "1-350", "2-350" and "3-350"; 0 or a negative value adds
                    // none.
                    for (int i = 0; i < booksFinished; i++)
                    {
                        testCharacter.SectionHistory.Add(string.Format("{0}-350", i + 1));
                    }

                    // Persists the filled-in character and its children, then records checkpoint 1
                    // from that saved state.
                    DataManager.UpdateCharacterWithChildren(testCharacter);
                    ProfileManager.CreateCheckpoint(testCharacter, 1);
                    return testCharacter;
        }

        /// <summary>
        /// Creates and saves "Lone Wolf2" by the same sequence, inside a LoneWolfDatabase using
        /// block. The return inside the block still disposes that instance before the caller
        /// receives the character.
        /// </summary>
        public Character CreateTestCharacter2(int sectionNumber, int bookNumber, int booksFinished)
        {            
            Character testCharacter = null;
            using (new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath))
            {

                testCharacter = new Character("Lone Wolf2");
                testCharacter.ItemsSizeCheckDone = true;
                DataManager.InsertCharacter(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 0); 
                testCharacter.Disciplines.Add(Disciplines.KaiSurge);
                testCharacter.Disciplines.Add(Disciplines.KaiScreen);
                testCharacter.Disciplines.Add(Disciplines.GrandWeaponmastery);
                testCharacter.Disciplines.Add(Disciplines.Deliverance);
                testCharacter.Disciplines.Add(Disciplines.KaiAlchemy);
                testCharacter.Disciplines.Add(Disciplines.MagiMagic);
                testCharacter.Disciplines.Add(Disciplines.Elementalism);
                testCharacter.MasteredWeapons.AddRange(new List<WeaponType>() { WeaponType.Axe, WeaponType.Dagger, WeaponType.Bow });
                // Single throws if more than one Kai weapon is marked Daylight, as well as when
                // none is, where First in the first method accepts the earliest of several.
                Item sword = EquipmentHelper.GetKaiWeapons().Single(w => w.KaiWeaponType == FightType.Daylight);
                // Clears the confiscated flag on the fetched weapon before it goes into the item
                // list. Unlike the first method, this one never calls EquipWeapon for it.
                sword.IsConfiscated = false;
                // Six separate "Meal" items and two empty quivers are added, giving duplicate
                // entries of the same kind.
                var loadedItems = new List<Item>
                        {
                            new Item("Spike", StorageType.Backpack),
                            new Item("Phosphor Bomb", StorageType.Backpack),
                            new Item("Meal", StorageType.Backpack),
                            new Item("Meal", StorageType.Backpack),
                            new Item("Meal", StorageType.Backpack),
                            new Item("Meal", StorageType.Backpack),
                            new Item("Meal", StorageType.Backpack),
                            new Item("Meal", StorageType.Backpack),
                            Item.CreateKengasRing(),
                            Item.CreateQuiver(0),
                            Item.CreateQuiver(0),
                            new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe },
                            Item.CreateAnsengsKirusami(),
                            sword,
                            Item.CreateWardstone(),
                         };
                // Seven arrows are added to the starting count, and current endurance is set
                // directly to 15 of 39.
                testCharacter.Arrows += 7;
                testCharacter.AddItemRange(items: loadedItems);
                testCharacter.CombatSkillBase = 33;
                testCharacter.EnduranceBase = 39;
                testCharacter.EnduranceCurrent = 15;
                testCharacter.CurrentSection = sectionNumber; 
                testCharacter.CurrentBook = bookNumber; 
                for (int i = 0; i < booksFinished; i++)
                {
                    testCharacter.SectionHistory.Add(string.Format("{0}-350", i + 1));
                }

                DataManager.UpdateCharacterWithChildren(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 1);
                return testCharacter;
            }
        }

        /// <summary>
        /// Creates and saves "Lone Wolf3" by the same sequence. It adds no Kai weapon and calls no
        /// EquipWeapon, and its only currency is 500 Rens.
        /// </summary>
        public Character CreateTestCharacter3(int sectionNumber, int bookNumber, int booksFinished)
        {
            Character testCharacter = null;
            using (new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath))
            {

                testCharacter = new Character("Lone Wolf3");
                testCharacter.ItemsSizeCheckDone = true;
                DataManager.InsertCharacter(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 0);  
                testCharacter.Disciplines.Add(Disciplines.KaiScreen);
                testCharacter.Disciplines.Add(Disciplines.Deliverance);
                testCharacter.Disciplines.Add(Disciplines.KaiAlchemy);
                testCharacter.Disciplines.Add(Disciplines.KaiSurge);
                testCharacter.Disciplines.Add(Disciplines.GrandWeaponmastery);
                testCharacter.Disciplines.Add(Disciplines.Assimilance);

                testCharacter.MasteredWeapons.AddRange(new List<WeaponType>() { WeaponType.Axe, WeaponType.Sword, WeaponType.Dagger, WeaponType.Mace });
                // Seven "Ghilev" items are listed separately rather than as one stacked entry, and
                // the potion factory is called with 0.
                var loadedItems = new List<Item>
                        {
                            new Item("Potion of Gallowbrush", StorageType.Backpack),
                            new Item("Tekaro Chalice", StorageType.Backpack),
                            new Item("Ghilev", StorageType.Backpack),
                            new Item("Ghilev", StorageType.Backpack),
                            Item.CreatePotionOfKarmo(0),
                            new Item("Ghilev", StorageType.Backpack),
                            new Item("Ghilev", StorageType.Backpack),
                            new Item("Ghilev", StorageType.Backpack),
                            new Item("Ghilev", StorageType.Backpack),
                            new Item("Ghilev", StorageType.Backpack),
                            new Item("Tazheng", StorageType.Backpack),
                            Item.CreateWardstone(),
                            Item.CreateArmourOfLife(),
                            new Item("Imperial Guard Bow", StorageType.Weapon, null, 1) { WeaponType = WeaponType.Bow },
                            new Item("Eye of Lhaz", StorageType.Special) { Description = "Enables user to exert control over poisonous snakes."}

                         };

                // The arrow count is overwritten with 1 rather than added to, unlike the methods
                // that use +=.
                testCharacter.Arrows = 1;
                testCharacter.AddItemRange(items: loadedItems);
                testCharacter.CombatSkillBase = 32;
                testCharacter.EnduranceBase = 33;
                // Starts at full endurance: 33 of 33.
                testCharacter.EnduranceCurrent = testCharacter.EnduranceBase;

                testCharacter.ChangeCoinsAmmount(500, CurrencyTypes.Rens);
                testCharacter.CurrentSection = sectionNumber; 
                testCharacter.CurrentBook = bookNumber; 
                for (int i = 0; i < booksFinished; i++)
                {
                    testCharacter.SectionHistory.Add(string.Format("{0}-350", i + 1));
                }

                DataManager.UpdateCharacterWithChildren(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 1);
                return testCharacter;
            }
        }

        /// <summary>
        /// Creates and saves "Lone Wolf4" by the same sequence. Here the Sunstrike sword is built
        /// directly with the Item constructor instead of being taken from
        /// EquipmentHelper.GetKaiWeapons.
        /// </summary>
        public Character CreateTestCharacter4(int sectionNumber, int bookNumber, int booksFinished)
        {
            Character testCharacter = null;
            using (new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath))
            {
                testCharacter = new Character("Lone Wolf4");
                testCharacter.ItemsSizeCheckDone = true;
                DataManager.InsertCharacter(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 0);  
                testCharacter.Disciplines.Add(Disciplines.AnimalMastery);
                testCharacter.Disciplines.Add(Disciplines.Deliverance);
                testCharacter.Disciplines.Add(Disciplines.Herbmastery);
                testCharacter.Disciplines.Add(Disciplines.GrandWeaponmastery);
                testCharacter.Disciplines.Add(Disciplines.KaiScreen);
                testCharacter.Disciplines.Add(Disciplines.KaiSurge);
                testCharacter.MasteredWeapons.AddRange(new List<WeaponType>() { WeaponType.Axe, WeaponType.Sword, WeaponType.Dagger, WeaponType.Mace });
                // Built as a Special item with Equip status, a Sword weapon type and the Daylight
                // Kai type. It is passed to EquipWeapon after AddItemRange.
                Item sword = new Item("Sunstrike", StorageType.Special, ItemStatus.Equip, 5) { WeaponType = WeaponType.Sword, KaiWeaponType = FightType.Daylight, Description = "+6 CS when used in daylight" };
                var loadedItems = new List<Item>
                        {
                            Item.CreateHealingPotion(),
                            Item.CreateHealingPotion(),
                            sword,
                            Item.CreateKengasRing(),
                            Item.CreateSabitoRoot(0)
                         };
                testCharacter.Arrows = testCharacter.Arrows;
                testCharacter.AddItemRange(items: loadedItems);
                testCharacter.EquipWeapon(sword);
                testCharacter.CombatSkillBase = 41;
                testCharacter.EnduranceBase = 50;
                // EnduranceBase is 50, so current endurance becomes 50 - 15 = 35.
                testCharacter.EnduranceCurrent = testCharacter.EnduranceBase - 15;
                testCharacter.ChangeCoinsAmmount(10, CurrencyTypes.GoldCrowns);
                testCharacter.ChangeCoinsAmmount(40, CurrencyTypes.Rens);
                testCharacter.CurrentSection = sectionNumber; 
                testCharacter.CurrentBook = bookNumber; 
                // Two Gold Crowns are recorded as wagered, beside 10 Gold Crowns and 40 Rens added
                // just above.
                testCharacter.GoldCrownsWagered = 2;
                for (int i = 0; i < booksFinished; i++)
                {
                    testCharacter.SectionHistory.Add(string.Format("{0}-350", i + 1));
                }
                DataManager.UpdateCharacterWithChildren(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 1);
                return testCharacter;
            }
        }

        /// <summary>
        /// Creates and saves "Lone Wolf5" by the same sequence, with a directly built Sunstrike
        /// that is equipped, and 10 Nobles as its only currency.
        /// </summary>
        public Character CreateTestCharacter5(int sectionNumber, int bookNumber, int booksFinished)
        {
            Character testCharacter = null;
            using (new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath))
            {
                testCharacter = new Character("Lone Wolf5");
                testCharacter.ItemsSizeCheckDone = true;
                DataManager.InsertCharacter(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 0);  
                testCharacter.Disciplines.Add(Disciplines.GrandNexus);
                testCharacter.Disciplines.Add(Disciplines.Deliverance);
                testCharacter.Disciplines.Add(Disciplines.GrandHuntmastery);
                testCharacter.Disciplines.Add(Disciplines.KaiSurge);
                testCharacter.Disciplines.Add(Disciplines.GrandWeaponmastery);
                testCharacter.Disciplines.Add(Disciplines.AnimalMastery);
                testCharacter.MasteredWeapons.AddRange(new List<WeaponType>() { WeaponType.Axe, WeaponType.Sword, WeaponType.Dagger, WeaponType.Mace });
                Item sword = new Item("Sunstrike", StorageType.Special, ItemStatus.Equip, 5) { WeaponType = WeaponType.Sword, KaiWeaponType = FightType.Daylight, Description = "+6 CS when used in daylight" };
                var loadedItems = new List<Item>
                        {
                            Item.CreateArmourOfLife(),
                            new Item("Dungeon Keys", StorageType.Special),
                            new Item("Flute", StorageType.Backpack, ItemStatus.Music),
                            Item.CreateHealingPotion(),
                            Item.CreateQuiver(0),
                            new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe },
                            new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                            Item.CreateCombatSkillPotion(),
                            sword
                         };
                // Six arrows are added to the starting count before the items, which include one
                // empty quiver.
                testCharacter.Arrows += 6;
                testCharacter.AddItemRange(items: loadedItems);
                testCharacter.EquipWeapon(sword);
                testCharacter.CombatSkillBase = 41;
                testCharacter.EnduranceBase = 50;
                // Current endurance becomes 50 - 35 = 15.
                testCharacter.EnduranceCurrent = testCharacter.EnduranceBase - 35;
                testCharacter.ChangeCoinsAmmount(10, CurrencyTypes.Nobles);
                testCharacter.CurrentSection = sectionNumber; 
                testCharacter.CurrentBook = bookNumber; 
                for (int i = 0; i < booksFinished; i++)
                {
                    testCharacter.SectionHistory.Add(string.Format("{0}-350", i + 1));
                }
                DataManager.UpdateCharacterWithChildren(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 1);
                return testCharacter;
            }
        }

        /// <summary>
        /// Creates and saves "Lone Wolf6" by the same sequence. Its Sunstrike is built with
        /// IsConfiscated set to true and is only added to the items; EquipWeapon is not called for
        /// it.
        /// </summary>
        public Character CreateTestCharacter6(int sectionNumber, int bookNumber, int booksFinished)
        {
            Character testCharacter = null;
            using (new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath))
            {
                testCharacter = new Character("Lone Wolf6");
                testCharacter.ItemsSizeCheckDone = true;
                DataManager.InsertCharacter(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 0);  
                testCharacter.Disciplines.Add(Disciplines.GrandPathsmanship);
                testCharacter.Disciplines.Add(Disciplines.Deliverance);
                testCharacter.Disciplines.Add(Disciplines.GrandHuntmastery);
                testCharacter.Disciplines.Add(Disciplines.Herbmastery);
                testCharacter.Disciplines.Add(Disciplines.KaiScreen);
                testCharacter.Disciplines.Add(Disciplines.GrandWeaponmastery);
                testCharacter.Disciplines.Add(Disciplines.KaiSurge);
                testCharacter.MasteredWeapons.AddRange(new List<WeaponType>() { WeaponType.Axe, WeaponType.Sword });
                Item sword = new Item("Sunstrike", StorageType.Special, ItemStatus.Equip, 5) { WeaponType = WeaponType.Sword, KaiWeaponType = FightType.Daylight, Description = "+6 CS when used in daylight", IsConfiscated = true };
                // Holds a plain "Sabito Root" item built with the constructor, where the fourth
                // method uses the CreateSabitoRoot factory instead.
                var loadedItems = new List<Item>
                        {
                             new Item("Sabito Root", StorageType.Backpack),
                             Item.CreatePotionOfMalavan(),
                             Item.CreateCombatSkillPotion(),
                            new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                            sword
                            
                         };
                testCharacter.Arrows += 2;
                testCharacter.AddItemRange(items: loadedItems);
                testCharacter.CombatSkillBase = 41;
                testCharacter.EnduranceBase = 50;
                // Current endurance becomes 50 - 15 = 35.
                testCharacter.EnduranceCurrent = testCharacter.EnduranceBase - 15;
                testCharacter.ChangeCoinsAmmount(20, CurrencyTypes.Rens);
                testCharacter.CurrentSection = sectionNumber; 
                testCharacter.CurrentBook = bookNumber; 
                for (int i = 0; i < booksFinished; i++)
                {
                    testCharacter.SectionHistory.Add(string.Format("{0}-350", i + 1));
                }
                DataManager.UpdateCharacterWithChildren(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 1);
                return testCharacter;
            }
        }

        /// <summary>
        /// Creates and saves "Lone Wolf7" by the same sequence. It adds no arrows and appends one
        /// extra history entry after the finished-book entries.
        /// </summary>
        public Character CreateTestCharacter7(int sectionNumber, int bookNumber, int booksFinished)
        {
            Character testCharacter = null;
            using (new LoneWolfDatabase(LoneWolfDatabase.DatabaseFilePath))
            {
                testCharacter = new Character("Lone Wolf7");
                testCharacter.ItemsSizeCheckDone = true;
                DataManager.InsertCharacter(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 0);   
                testCharacter.Disciplines.Add(Disciplines.Bardsmanship);
                testCharacter.Disciplines.Add(Disciplines.Deliverance);
                testCharacter.Disciplines.Add(Disciplines.KaiAlchemy);
                testCharacter.Disciplines.Add(Disciplines.GrandHuntmastery);
                testCharacter.Disciplines.Add(Disciplines.KaiSurge);
                testCharacter.Disciplines.Add(Disciplines.GrandWeaponmastery);
                testCharacter.MasteredWeapons.AddRange(new List<WeaponType>() { WeaponType.Axe, WeaponType.Sword, WeaponType.Dagger, WeaponType.Mace });
                Item sword = new Item("Sunstrike", StorageType.Special, ItemStatus.Equip, 5) { WeaponType = WeaponType.Sword, KaiWeaponType = FightType.Daylight, Description = "+6 CS when used in daylight" };
                var loadedItems = new List<Item>
                        {
                             new Item("Moonstone", StorageType.Special),
                             new Item("Meal", StorageType.Backpack),
                             new Item("Iron Key", StorageType.Backpack),
                             Item.CreateMealOfGnalia(),
                             Item.CreateObhantor(),
                            Item.CreateHealingPotion(),
                            Item.CreateQuiver(0),
                            new Item("Axe", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Axe },
                            new Item("Dagger", StorageType.Weapon, ItemStatus.Equip) { WeaponType = WeaponType.Dagger },
                            Item.CreateCombatSkillPotion(),
                            sword,
                            Item.CreateAnsengsKirusami()
                         };
                // Items are added first, and the directly built Sunstrike in that list is then
                // equipped through EquipWeapon.
                testCharacter.AddItemRange(items: loadedItems);
                testCharacter.EquipWeapon(sword);
                testCharacter.CombatSkillBase = 41;
                testCharacter.EnduranceBase = 50;
                // Current endurance becomes 50 - 40 = 10.
                testCharacter.EnduranceCurrent = testCharacter.EnduranceBase - 40;
                testCharacter.ChangeCoinsAmmount(10, CurrencyTypes.GoldCrowns);
                testCharacter.ChangeCoinsAmmount(20, CurrencyTypes.Rens);
                testCharacter.CurrentSection = sectionNumber; 
                testCharacter.CurrentBook = bookNumber; 
                for (int i = 0; i < booksFinished; i++)
                {
                    testCharacter.SectionHistory.Add(string.Format("{0}-350", i + 1));
                }
                // Appended after the loop, so for booksFinished 2 the history reads "1-350",
                // "2-350", "9-137".
                testCharacter.SectionHistory.Add("9-137");
                // The saved state, including the extra history entry, becomes checkpoint 1 before
                // the character is returned.
                DataManager.UpdateCharacterWithChildren(testCharacter);
                ProfileManager.CreateCheckpoint(testCharacter, 1);

                return testCharacter;
            }
        }
        #endregion
    }
}
