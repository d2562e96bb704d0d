/*
 * Sets up the application: registers the Syncfusion license, sets two options on
 * AndroidPlaystoreAudit.Instance, fills the static book list, starts App Center analytics and
 * crash reporting, and shows ProfileSelectionPage inside a navigation page. User settings are
 * static properties backed by the Xamarin.Forms Application.Properties dictionary. Every setter
 * adds or replaces its key and then asks for the dictionary to be saved, and every getter falls
 * back to a default when the key is absent. The static current character, id and book list are
 * shared state that other pages and cells read and write. The lifecycle hooks check backup status
 * on start and may upload the database when the app goes to sleep.
 */
using System;
using System.Collections.Generic;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Pages;
using LoneWolf.Helpers.Alerts;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Syncfusion.Licensing;
using Xamarin.Forms;
using AuditApp.Android;

namespace LoneWolf.Droid
{
    public class App : Application
    {
        /// <summary>
        /// Returned by SectionFontSize when no FontSize key has been stored.
        /// </summary>
        public static readonly int DefaultSectionFontSize = 16;
        public static readonly string DefaultFontFamily = "Normal";
        /// <summary>
        /// Maps a display name to a font family string; the last two entries use the file#family
        /// form for fonts packaged with the app.
        /// </summary>
        public static Dictionary<string, string> AvailableFonts = new Dictionary<string, string>()
        {
            { "Normal", "normal" },
            { "Serif", "serif" },
            { "Monospace", "monospace" },
            { "EB Garamond", "EBGaramond-Regular.ttf#EB Garamond" },
            { "Cormorant Garamond", "CormorantGaramond-Regular.ttf#Cormorant Garamond" }
        };

        public static int CurrentId { get; set; }
        /// <summary>
        /// Shared across the UI; ItemCell reads it once when it is constructed, and the unhandled
        /// exception handler serializes it.
        /// </summary>
        public static Character CurrentCharacter { get; set; }
        /// <summary>
        /// Replaced with a new list each time an App is constructed.
        /// </summary>
        public static List<BookInfo> BookInfos { get; set; }

        public static int SectionFontSize
        {
            // The stored value is read back through ToString and int.Parse, so it works whether
            // the dictionary holds a boxed int or its text; text that is not a whole number throws
            // FormatException.
            get => Current.Properties.ContainsKey("FontSize") ? int.Parse(Current.Properties["FontSize"].ToString()) : DefaultSectionFontSize;
            set
            {
                // The indexer replaces an existing key and Add is used only for a new one, because
                // Add throws on a duplicate key.
                if (Current.Properties.ContainsKey("FontSize"))
                {
                    Current.Properties["FontSize"] = value;
                }
                else
                {
                    Current.Properties.Add("FontSize", value);
                }
                // The returned task is not awaited, so the setter returns before the properties
                // are written to storage.
                Current.SavePropertiesAsync();
            }
        }

        public static string FontFamily
        {
            // Returns whatever text was stored, with no check against AvailableFonts; Normal when
            // unset.
            get => Current.Properties.ContainsKey("FontFamily") ? Current.Properties["FontFamily"].ToString() : DefaultFontFamily;
            set
            {
                if (Current.Properties.ContainsKey("FontFamily"))
                {
                    Current.Properties["FontFamily"] = value;
                }
                else
                {
                    Current.Properties.Add("FontFamily", value);
                }
                Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Constant true; no stored setting is consulted.
        /// </summary>
        public static bool IsSaveAllowed => true;

        public static bool UseRandomNumberTable
        {
            // The && short-circuits to false when the key is absent, so the flag defaults to off;
            // bool.Parse accepts True or False in any letter case and throws on other text.
            get => Current.Properties.ContainsKey("UseRandomNumberTable") && bool.Parse(Current.Properties["UseRandomNumberTable"].ToString());
            set
            {
                if (Current.Properties.ContainsKey("UseRandomNumberTable"))
                {
                    Current.Properties["UseRandomNumberTable"] = value;
                }
                else
                {
                    Current.Properties.Add("UseRandomNumberTable", value);
                }
                Current.SavePropertiesAsync();
            }
        }

        public static bool HideRandomNumberTableValues
        {
            get => Current.Properties.ContainsKey("HideRandomNumberTableValues") && bool.Parse(Current.Properties["HideRandomNumberTableValues"].ToString());
            set
            {
                if (Current.Properties.ContainsKey("HideRandomNumberTableValues"))
                {
                    Current.Properties["HideRandomNumberTableValues"] = value;
                }
                else
                {
                    Current.Properties.Add("HideRandomNumberTableValues", value);
                }
                Current.SavePropertiesAsync();
            }
        }

        public static bool UseManualCuring
        {
            // Defaults to off, like the other boolean settings.
            get => Current.Properties.ContainsKey("UseManualCuring") && bool.Parse(Current.Properties["UseManualCuring"].ToString());
            set
            {
                if (Current.Properties.ContainsKey("UseManualCuring"))
                {
                    Current.Properties["UseManualCuring"] = value;
                }
                else
                {
                    Current.Properties.Add("UseManualCuring", value);
                }
                Current.SavePropertiesAsync();
            }
        }

        public static bool UseSaveBackups
        {
            get => Current.Properties.ContainsKey("UseSaveBackups") && bool.Parse(Current.Properties["UseSaveBackups"].ToString());
            set
            {
                if (Current.Properties.ContainsKey("UseSaveBackups"))
                {
                    Current.Properties["UseSaveBackups"] = value;
                }
                else
                {
                    Current.Properties.Add("UseSaveBackups", value);
                }
                Current.SavePropertiesAsync();
            }
        }

        public static bool LastBackupDone
        {
            // Off until something sets it explicitly.
            get => Current.Properties.ContainsKey("LastBackupDone") && bool.Parse(Current.Properties["LastBackupDone"].ToString());
            set
            {
                if (Current.Properties.ContainsKey("LastBackupDone"))
                {
                    Current.Properties["LastBackupDone"] = value;
                }
                else
                {
                    Current.Properties.Add("LastBackupDone", value);
                }

                Current.SavePropertiesAsync();
            }
        }

        public static long LastBackupTimestamp
        {
            // long.MinValue when no backup time has been stored, which compares earlier than any
            // real timestamp.
            get => Current.Properties.ContainsKey("LastBackupTimestamp") ? long.Parse(Current.Properties["LastBackupTimestamp"].ToString()) : long.MinValue;
            set
            {
                if (Current.Properties.ContainsKey("LastBackupTimestamp"))
                {
                    Current.Properties["LastBackupTimestamp"] = value;
                }
                else
                {
                    Current.Properties.Add("LastBackupTimestamp", value);
                }

                Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Holds the character text captured by the unhandled exception handler; it lives in the
        /// properties store rather than a field, and the crash attachment callback reads it from
        /// there. Empty string when nothing has been captured.
        /// </summary>
        private static string CharacterWhenAppCrashed
        {
            get => Current.Properties.ContainsKey("CharacterWhenAppCrashed") ? Current.Properties["CharacterWhenAppCrashed"].ToString() : string.Empty;
            set
            {
                if (Current.Properties.ContainsKey("CharacterWhenAppCrashed"))
                {
                    Current.Properties["CharacterWhenAppCrashed"] = value;
                }
                else
                {
                    Current.Properties.Add("CharacterWhenAppCrashed", value);
                }
                Current.SavePropertiesAsync();
            }
        }

        public App()
        {
            // Registered first, before the root page and any Syncfusion control on it are created.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            AndroidPlaystoreAudit.Instance.UsesUntilPrompt = 5;
            AndroidPlaystoreAudit.Instance.IgnoreAppVersions = false;

            BookInfos = new List<BookInfo>
            {
                new BookInfo(1, "Voyage of the Moonstone", "21votm", "https://drive.google.com/u/0/uc?id=BOOK_1_FILE_ID&export=download", true),
                new BookInfo(2, "The Buccaneers of Shadaki", "22tbos", "https://drive.google.com/uc?id=BOOK_2_FILE_ID&export=download", true),
                new BookInfo(3, "Mydnight's Hero", "23mh", "https://drive.google.com/uc?id=BOOK_3_FILE_ID&export=download", true),
                new BookInfo(4, "Rune War", "24rw", "https://drive.google.com/uc?id=BOOK_4_FILE_ID&export=download", true),
                new BookInfo(5, "Trail of the Wolf", "25totw", "https://drive.google.com/uc?id=BOOK_5_FILE_ID&export=download", true),
                new BookInfo(6, "The Fall of Blood Mountain", "26tfobm", "https://drive.google.com/uc?id=BOOK_6_FILE_ID&export=download", true),
                new BookInfo(7, "Vampirium", "27v", "https://drive.google.com/uc?id=BOOK_7_FILE_ID&export=download", true),
                new BookInfo(8, "The Hunger of Sejanoz", "28thos", "https://drive.google.com/uc?id=BOOK_8_FILE_ID&export=download", true),
                new BookInfo(9, "The Storms of Chai", "29tsoc", "https://drive.google.com/uc?id=BOOK_9_FILE_ID&export=download", true),
            };

            // App Center starts before MainPage is set, so crash and analytics handling are in
            // place when the first page is built.
            SetupAppCenter();

            // The root page of your application
            var navigationPage = new NavigationPage(new ProfileSelectionPage())
            {
                BarTextColor = Color.White,
            };

            // ProfileSelectionPage is the root of the navigation stack that the other pages push
            // onto.
            MainPage = navigationPage;
        }

        private static void SetupAppCenter()
        {
            // One call starts both the analytics and the crash reporting services.
            AppCenter.Start("android=YOUR_APP_CENTER_SECRET", typeof(Analytics), typeof(Crashes));

            // App Center requests attachments when it sends a crash report, which happens on a
            // later launch, so the text saved at crash time is attached as character.txt.
            Crashes.GetErrorAttachments = (report) =>
            {
                return new ErrorAttachmentLog[]
                {
                    ErrorAttachmentLog.AttachmentWithText(CharacterWhenAppCrashed, "character.txt")
                };
            };

            // On an unhandled exception, the current character is serialized to JSON with a
            // Character: prefix and then stored. A null CurrentCharacter serializes as the text
            // null.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                CharacterWhenAppCrashed = "Character: " + JsonConvert.SerializeObject(CurrentCharacter);
            };
        }

        protected override async void OnStart()
        {
            // Runs on each launch with true, while OnSleep passes false; the result is ignored
            // here.
            await ProfileManager.CheckBackupStatus(true);
        }

        protected override async void OnSleep()
        {
            // Because of the &&, the status check runs only when UseSaveBackups is on, and the
            // upload happens only if that check returns true.
            if (UseSaveBackups && await ProfileManager.CheckBackupStatus(false))
            {
                await ProfileManager.UploadDatabase();
            }
        }

        protected override void OnResume()
        {
        }
    }
}
