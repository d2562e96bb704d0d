/*
 * Shows the in-game menu as an action sheet and carries out the chosen option for the given
 * character. The options depend on whether the character is dead (endurance at or below zero),
 * whether saving is allowed and whether a save string exists. Choices either replace the root page
 * with profile selection, push an info page, restart the book from a checkpoint, or save or load
 * the game. For a dead character, declining a confirmation calls ShowMenu again, so the menu keeps
 * coming back until an option is confirmed.
 */
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.UIL.Pages;
using LoneWolf.Helpers.Alerts;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LoneWolf.Droid.Helpers
{
    /// <summary>
    /// Helper class that shows menu for navigating through application.
    /// </summary>
    public static class ActionSheetHelper
    {
        /// <summary>
        /// Declared async void, so callers cannot await it. Disabling the passed button is what
        /// stops the menu being opened again while it is showing.
        /// </summary>
        public static async void ShowMenu(Character character, Button menuButton = null, Label sectionText = null)
        {
            // Disable button, so it is not possible to open menu multiple times.
            if (menuButton != null)
            {
                menuButton.IsEnabled = false;
            }
            // Endurance of 0 or below counts as dead. For example, EnduranceCurrent 0 gives the
            // "You have died" title and only the restart, main menu and load options.
            bool isCharacterDead = (character.EnduranceCurrent <= 0);
            string title = isCharacterDead ? "You have died" : "MENU";
            string cancel = isCharacterDead ? "Return to profile selection" : "Return to section page";
            // These three options are always offered. The rest are added only for a living
            // character.
            List<string> options = new List<string> { "Main menu", "Restart current book from the beginning", "Restart current book from the first section" };
            if (!isCharacterDead)
            {
                options.Add("App info");
                options.Add("Combat rules");
                options.Add("Settings");
                options.Add("World map (website)");
                // Exactly one of "Save game" or "Buy save slot" is offered, depending on
                // App.IsSaveAllowed.
                if (App.IsSaveAllowed)
                {
                    options.Add("Save game");
                }
                else
                {
                    options.Add("Buy save slot");
                }
            }
            // The load option is offered even to a dead character. Its label embeds the save
            // string, so it is matched later with Contains rather than equality.
            if (!string.IsNullOrEmpty(character.SavedGameBookSection))
            {
                options.Add("Load game (" + character.SavedGameBookSection + ")");
            }
            var action = await Application.Current.MainPage.DisplayActionSheet(title, cancel, null, options.ToArray());
            // A null result is turned into an empty string so the Contains check below can run on
            // it. For a dead character, anything that matches no option, including the cancel
            // text, falls through to the final dead-character branch.
            if (action == null)
            {
                action = "";
            }
            if (action == "Main menu")
            {
                // A dead character is reset to section 0 and persisted before the root page is
                // replaced. Declining reopens the menu without the button.
                if (isCharacterDead)
                {
                    bool answer = await UserInterfaceHelper.DisplayAlert("Return to main menu", "Are you sure that you want to return to the main menu? This action will delete your section 1 save from current book." + (App.IsSaveAllowed ? " Saved game will also be deleted!" : ""), "Yes", "No");
                    if (answer)
                    {
                        if (App.IsSaveAllowed)
                        {
                            ProfileManager.CheckAndDeleteSave(character);
                        }
                        character.CurrentSection = 0;
                        DataManager.UpdateCharacterWithChildren(character);
                        NavigationPage navigationPage = new NavigationPage(new ProfileSelectionPage());
                        navigationPage.BarTextColor = Color.White;
                        Application.Current.MainPage = navigationPage;
                        return;
                    }
                    else
                    {
                        ShowMenu(character, null);
                        return;
                    }
                }
                // For a living character, the root page is replaced and no character data changes.
                NavigationPage mainNavigationPage = new NavigationPage(new ProfileSelectionPage());
                mainNavigationPage.BarTextColor = Color.White;
                Application.Current.MainPage = mainNavigationPage;
            }
            else if (action == "App info")
            {
                await Application.Current.MainPage.Navigation.PushAsync(new AppInfoPage(false));
            }
            else if (action == "Combat rules")
            {
                await Application.Current.MainPage.Navigation.PushAsync(new CombatRulesPage());
            }
            else if (action == "Settings")
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SettingsPage(sectionText));
            }
            else if (action == "Restart current book from the beginning" || action == "Restart current book from the first section")
            {
                bool answer = await UserInterfaceHelper.DisplayAlert("Restart current book", "Are you sure that you want to restart current book? This action will delete current progress." + (App.IsSaveAllowed ? " Saved games will also be deleted." : ""), "Yes", "No");
                if (answer)
                {
                    if (App.IsSaveAllowed)
                    {
                        ProfileManager.CheckAndDeleteSave(character);
                    }
                    // The two restart options differ only in the section passed to LoadCheckpoint:
                    // 0 for the beginning, 1 for the first section.
                    if (action == "Restart current book from the beginning")
                    {
                        ProfileManager.LoadCheckpoint(character, character.CurrentBook, 0);
                    }
                    else if (action == "Restart current book from the first section")
                    {
                        ProfileManager.LoadCheckpoint(character, character.CurrentBook, 1);
                    }
                }
                else
                {
                    // If a living character declines, nothing more happens. If a dead character
                    // declines, the menu reopens.
                    if (isCharacterDead)
                    {
                        ShowMenu(character, null);
                        return;
                    }
                }
            }
            else if (action == "Save game")
            {
                // Stores the save as "book-section". For example, book 3, section 150 gives
                // "3-150", which the load branch splits on '-'.
                character.SavedGameBookSection = string.Format("{0}-{1}", character.CurrentBook, character.CurrentSection);
                DataManager.UpdateCharacterWithChildren(character);
                ProfileManager.SaveGame(character, character.CurrentSection);
            }
            else if (action.Contains("Load game"))
            {
                bool answer = await UserInterfaceHelper.DisplayAlert("Load game", "Are you sure that you want to load game? You will lose all current progress.", "Yes", "No");
                if (answer)
                {
                    // For example, "3-150" splits into "3" and "150", and LoadSavedGame then
                    // receives book 3 and section 150.
                    string[] bookSection = character.SavedGameBookSection.Split('-');
                    ProfileManager.LoadSavedGame(character, int.Parse(bookSection[0]), int.Parse(bookSection[1]));
                }
                else
                {
                    if (isCharacterDead)
                    {
                        ShowMenu(character, null);
                        return;
                    }
                }
            }
            else if (isCharacterDead)
            {
                // Reached when a dead character cancels the sheet or picks nothing that matches.
                // Confirming gives the same reset as the dead-character main menu path.
                bool answer = await UserInterfaceHelper.DisplayAlert("Cancel dialog", "Are you sure that you want cancel this dialog? This action will return you to the main menu and delete your section 1 save from current book." + (App.IsSaveAllowed ? " Saved game will also be deleted!" : ""), "Yes", "No");
                if (answer)
                {
                    if (App.IsSaveAllowed)
                    {
                        ProfileManager.CheckAndDeleteSave(character);
                    }
                    character.CurrentSection = 0;
                    DataManager.UpdateCharacterWithChildren(character);
                    NavigationPage navigationPage = new NavigationPage(new ProfileSelectionPage());
                    navigationPage.BarTextColor = Color.White;
                    Application.Current.MainPage = navigationPage;
                }
                else
                {
                    ShowMenu(character, null);
                    return;
                }
            }
            else if (action == "World map (website)")
            {
                ViewWorldMap();
            }
            // Enable button, when menu was closed.
            if (menuButton != null)
            {
                // Reached only by paths that do not return early.
                menuButton.IsEnabled = true;
            }
        }

        private static void ViewWorldMap()
        {
            Helpers.WebSiteHelper.OpenWebSite("http://worldmap.example/Hosted/Magnamund.png");
        }
    }
}
