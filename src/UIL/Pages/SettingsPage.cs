/*
 * Builds a scrollable settings form in which each Create method appends a bold labelled row (a
 * switch or a picker) and, for the switches, a help label to _mainLayout, so rows appear in the
 * order the constructor calls them. Every control starts from the current App setting and writes
 * straight back to it when the user changes it. The cloud backup switch runs an async sign-in,
 * check and restore-or-upload sequence, and resets itself whenever a step fails. The random number
 * switch also enables or disables the hide values switch. The two font pickers restyle the
 * optional section label at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using LoneWolf.BL.WebApi;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Helpers;
using Xamarin.Forms;

// ReSharper disable ParameterHidesMember

namespace LoneWolf.Droid.UIL.Pages
{
    public class SettingsPage : ContentPage
    {
        private readonly StackLayout _mainLayout;
        /// <summary>
        /// Optional label supplied by the caller; it stays null when the page is opened without
        /// one, and the font pickers then only update the App settings.
        /// </summary>
        private readonly Label _sectionText;
        /// <summary>
        /// Kept as a field so the random number switch handler can enable or disable it; it is
        /// assigned in CreateHideValuesSetting during construction, before any user toggle can run
        /// that handler.
        /// </summary>
        private Switch _hideValuesSwitch;

        public SettingsPage(Label sectionText = null)
        {
            Title = " Settings";

            Padding = new Thickness(20, 20, 20, 20);

            ScrollView contentLayout = new ScrollView {IsClippedToBounds = true, BackgroundColor = Color.Transparent};

            _mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };

            _sectionText = sectionText;

            _mainLayout.Children.Add(new Label
            {
                Text = "Settings",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 35
            });

            // CreateHideValuesSetting must stay in this constructor, because the random number
            // handler dereferences _hideValuesSwitch without a null check.
            CreateSaveBackupsSetting();

            CreateRandomNumberSetting();

            CreateHideValuesSetting();

            CreateManualCuringSetting();

            CreateFontFamilyPicker();

            CreateFontSizePicker();

            contentLayout.Content = _mainLayout;
            Content = contentLayout;
        }

        private void CreateSaveBackupsSetting()
        {
            // IsToggled is set in the initializer before Toggled is subscribed, so showing the
            // stored setting does not start a sign-in when the page opens.
            Switch switchControl = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = App.UseSaveBackups
            };

            switchControl.Toggled += async (sender, e) =>
            {
                if (e.Value)
                {
                    // If sign-in fails or is cancelled, the switch is turned back off and nothing
                    // is checked, downloaded or uploaded.
                    if (await GoogleClientHelper.LoginAsync())
                    {
                        Response<bool> response = await BackupFilesApi.DoesBackupExist();
                        // A failed existence check leaves the server and local data untouched and
                        // turns the switch back off.
                        if (!response.IsSuccessful)
                        {
                            await DisplayAlert("Error", "Unable to establish connection with the server. Please try again later.", "OK");
                            ((Switch)sender).IsToggled = false;
                            return;
                        }

                        // restoreBackup starts as whether a server backup exists: a backup with no
                        // local characters is restored without asking, and no backup means the
                        // local data is uploaded.
                        bool restoreBackup = response.Data;
                        if (response.Data && DataManager.GetAllCharactersWithChildren().Any())
                        {
                            await DisplayAlert("Warning",
                                "There is already a backup file on the server for this user. You can restore this backup, " +
                                "but it will erase profiles currently on your device. Or you can upload data from your device to the server, which will overwrite the backup that is on the server. " +
                                "Please choose from the action sheet that will be shown next.", "OK");

                            // DisplayActionSheet returns the tapped button's text, so Cancel or
                            // dismissing the sheet matches neither option and falls to the default
                            // branch, which turns the switch off.
                            string action = await DisplayActionSheet("Choose", "Cancel", null,
                                "Restore",
                                "Upload");

                            switch (action)
                            {
                                case "Restore":
                                    restoreBackup = true;
                                    break;
                                case "Upload":
                                    restoreBackup = false;
                                    break;
                                default:
                                    ((Switch)sender).IsToggled = false;
                                    return;
                            }
                        }

                        if (restoreBackup)
                        {
                            // The backup arrives as a single zip byte array and is only handed to
                            // the restore step if the download succeeded.
                            Response<byte[]> restoreResult = await BackupFilesApi.DownloadBackupZip();
                            if (restoreResult.IsSuccessful)
                            {
                                // The restore result is a plain success flag; on failure the local
                                // data may have been partly replaced, and only the switch is reset
                                // here.
                                if (ProfileManager.RestoreGameFromBackup(restoreResult.Data))
                                {
                                    await DisplayAlert("Success", "Backup restored successfully. Your progress will now sync in the background", "OK");
                                    // Reload the database after restoring proper DB from backup
                                    // This is for the case if we were having a character profile selected on certain phone and didn't restore the file just not to overwrite it
                                    // Then, we only restored the file accidentally trying to toggle off the setting - this will fix the crash
                                    // As there may be hanging references due to a db being there where there is a character selected before the backup restoration process
                                    DataManager.Instance.ReloadDatabase();
                                    // The database is reloaded before the new ProfileSelectionPage
                                    // is built so that page reads the restored data; replacing
                                    // MainPage also drops the current navigation stack.
                                    Application.Current.MainPage = new NavigationPage(new ProfileSelectionPage());
                                }
                                else
                                {
                                    await DisplayAlert("Error", "Error while restoring the backup. Please try again later.", "OK");
                                    ((Switch)sender).IsToggled = false;
                                }
                            }
                            else
                            {
                                await DisplayAlert("Error", "Error while trying to download the backup file. Please try again later.", "OK");
                                ((Switch)sender).IsToggled = false;
                            }
                        }
                        else
                        {
                            // Upload path: local profiles replace any server copy, which is also
                            // the case when the user picks Upload in the action sheet.
                            bool uploadResult = await ProfileManager.UploadFullBackup();
                            if (!uploadResult)
                            {
                                await DisplayAlert("Error", "Error while uploading backup to the server. Please try again later.", "OK");
                                ((Switch)sender).IsToggled = false;
                            }
                            else
                            {
                                await DisplayAlert("Success", "Initial backup file uploaded successfully. Your progress will now sync in the background", "OK");
                            }
                        }
                    }
                    else
                    {
                        ((Switch)sender).IsToggled = false;
                    }
                }
                else
                {
                    // Turning the setting off only signs out; no server data is removed in this
                    // handler.
                    GoogleClientHelper.TryLogOut();
                }

                // This is reached only when no step returned early. After a failed step the
                // handler has already run again with false, so the switch's state, not e.Value, is
                // saved.
                App.UseSaveBackups = ((Switch)sender).IsToggled;
            };

            StackLayout backupsSwitchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HeightRequest = 23 //Same height as buttons
            };
            backupsSwitchLayout.Children.Add(new Label
            {
                Text = "Use Cloud Save Backups",
                FontAttributes = FontAttributes.Bold,
                FontSize = 17
            });
            backupsSwitchLayout.Children.Add(switchControl);

            _mainLayout.Children.Add(backupsSwitchLayout);

            _mainLayout.Children.Add(new Label
            {
                FontSize = 16,
                Text = "You can save your data in the cloud as a backup. You need to login with your Google account.This app does not keep track of your credentials."
            });
        }

        private void CreateRandomNumberSetting()
        {
            Switch switchControl = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = App.UseRandomNumberTable
            };

            // Besides saving the choice, this enables the hide values switch only while the table
            // is in use; the hide switch keeps its own stored value while disabled.
            switchControl.Toggled += (sender, e) =>
            {
                App.UseRandomNumberTable = e.Value;
                _hideValuesSwitch.IsEnabled = e.Value;
            };

            StackLayout randomSwitchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HeightRequest = 23 //Same height as buttons
            };
            randomSwitchLayout.Children.Add(new Label
            {
                Text = "Use Random Number Table",
                FontAttributes = FontAttributes.Bold,
                FontSize = 17
            });
            randomSwitchLayout.Children.Add(switchControl);

            _mainLayout.Children.Add(randomSwitchLayout);

            _mainLayout.Children.Add(new Label
            {
                FontSize = 16,
                Text = "Use manual choice of numbers from the random number table. If switched off, numbers will be randomly generated."
            });
        }

        private void CreateHideValuesSetting()
        {
            // IsEnabled mirrors App.UseRandomNumberTable at build time so the two rows agree
            // before either switch is touched.
            _hideValuesSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = App.HideRandomNumberTableValues,
                IsEnabled = App.UseRandomNumberTable
            };

            _hideValuesSwitch.Toggled += (sender, e) =>
            {
                // Saved even though the switch is only editable while the random number table is
                // on.
                App.HideRandomNumberTableValues = e.Value;
            };

            StackLayout hideValuesSwitchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HeightRequest = 23 //Same height as buttons
            };
            hideValuesSwitchLayout.Children.Add(new Label
            {
                Text = "Hide Values",
                FontAttributes = FontAttributes.Bold,
                FontSize = 17
            });
            hideValuesSwitchLayout.Children.Add(_hideValuesSwitch);

            _mainLayout.Children.Add(hideValuesSwitchLayout);

            _mainLayout.Children.Add(new Label
            {
                FontSize = 16,
                Text = "Hide and randomize position of numbers in the random number table. If switched off, the numbers will be visible."
            });
        }

        private void CreateManualCuringSetting()
        {
            Switch switchControl = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = App.UseManualCuring
            };

            switchControl.Toggled += (sender, e) =>
            {
                // Stored directly; no other control depends on this value.
                App.UseManualCuring = e.Value;
            };

            StackLayout manualCuringSwitchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HeightRequest = 23 //Same height as buttons
            };
            manualCuringSwitchLayout.Children.Add(new Label
            {
                Text = "Use Manual Curing",
                FontAttributes = FontAttributes.Bold,
                FontSize = 17
            });
            manualCuringSwitchLayout.Children.Add(switchControl);

            _mainLayout.Children.Add(manualCuringSwitchLayout);

            _mainLayout.Children.Add(new Label
            {
                FontSize = 16,
                Text = "Choose sections where you want to use curing. If switched off, curing will automatically be used where applicable."
            });
        }

        // ReSharper disable once CyclomaticComplexity
        private void CreateFontFamilyPicker()
        {
            Picker fontFamilyPicker = new Picker
            {
                Title = "Font Family",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            // AvailableFonts maps display names to font family values; the picker lists the names,
            // while App.FontFamily holds the value.
            foreach (var entry in App.AvailableFonts)
            {
                fontFamilyPicker.Items.Add(entry.Key);
            }

            // Reverse lookup from the stored family value to its display name; if no entry
            // matches, FirstOrDefault returns a default pair whose Key is null, IndexOf gives -1
            // and the picker shows no selection.
            var currentFontName = App.AvailableFonts.FirstOrDefault(af => af.Value == App.FontFamily).Key;

            // Set before SelectedIndexChanged is subscribed, so the initial selection does not
            // write the setting back.
            fontFamilyPicker.SelectedIndex = fontFamilyPicker.Items.IndexOf(currentFontName);

            fontFamilyPicker.SelectedIndexChanged += (sender, args) =>
            {
                // SelectedIndex can be -1 when nothing is selected, which would make the Items
                // lookup throw.
                if (fontFamilyPicker.SelectedIndex != -1)
                {
                    // The selected display name is turned back into its family value before being
                    // stored and applied to the section label.
                    App.FontFamily = App.AvailableFonts.GetValueOrDefault(fontFamilyPicker.Items[fontFamilyPicker.SelectedIndex]);
                    if (_sectionText != null)
                    {
                        _sectionText.FontFamily = App.FontFamily;
                    }
                }
            };

            StackLayout fontFamilyItemLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HeightRequest = 45 //Same height as buttons
            };
            fontFamilyItemLayout.Children.Add(new Label
            {
                Text = "Section Text Font Family",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 18

            });
            fontFamilyItemLayout.Children.Add(fontFamilyPicker);

            _mainLayout.Children.Add(fontFamilyItemLayout);
        }

        public void CreateFontSizePicker()
        {
            Picker fontSizePicker = new Picker
            {
                Title = "Font Size",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            // Each entry must stay a plain integer, optionally followed by exactly " (Default)",
            // because the handler strips that suffix and parses the rest with int.Parse.
            fontSizePicker.Items.Add("10");
            fontSizePicker.Items.Add("13");
            fontSizePicker.Items.Add("16 (Default)");
            fontSizePicker.Items.Add("19");
            fontSizePicker.Items.Add("22");
            fontSizePicker.Items.Add("25");
            fontSizePicker.Items.Add("28");

            // The stored size is rendered the same way as the entries so IndexOf can find it; for
            // example a size of 16 equal to DefaultSectionFontSize gives "16 (Default)" at index
            // 2, while a stored 17 matches nothing and leaves SelectedIndex at -1.
            var value = App.SectionFontSize == App.DefaultSectionFontSize ? App.SectionFontSize + " (Default)" : App.SectionFontSize.ToString();

            fontSizePicker.SelectedIndex = fontSizePicker.Items.IndexOf(value);

            fontSizePicker.SelectedIndexChanged += (sender, args) =>
            {
                if (fontSizePicker.SelectedIndex != -1)
                {
                    // Picking "16 (Default)" strips the suffix to "16" and stores 16; "22" parses
                    // directly to 22.
                    App.SectionFontSize = int.Parse(fontSizePicker.Items[fontSizePicker.SelectedIndex].Replace(" (Default)", ""));
                    if (_sectionText != null)
                        _sectionText.FontSize = App.SectionFontSize;
                }
            };

            StackLayout fontSizeItemLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HeightRequest = 45 //Same height as buttons
            };
            fontSizeItemLayout.Children.Add(new Label
            {
                Text = "Section Text Font Size",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 18
            });
            fontSizeItemLayout.Children.Add(fontSizePicker);

            _mainLayout.Children.Add(fontSizeItemLayout);
        }
    }
}
