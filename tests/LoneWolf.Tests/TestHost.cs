using System;
using System.IO;
using LoneWolf.Droid.DAL;
using Stubs;

namespace LoneWolf.Tests
{
    /// <summary>
    /// Base of the tests that drive the app through the stand-in platform (Stubs.Host): each test
    /// gets a fresh private folder under the temp folder, the platform started on it, and the
    /// database reopened there. The folder is deleted afterwards.
    /// </summary>
    public abstract class TestHost : IDisposable
    {
        protected TestHost()
        {
            PrivateFolder = Path.Combine(Path.GetTempPath(), "LoneWolf.Tests", Guid.NewGuid().ToString("N"));
            Host.Start(PrivateFolder);
            DataManager.Instance.ReloadDatabase();
        }

        /// <summary>
        /// The app's private files folder (Environment.SpecialFolder.Personal) for this test.
        /// </summary>
        protected string PrivateFolder { get; }

        public void Dispose()
        {
            if (Directory.Exists(PrivateFolder))
            {
                Directory.Delete(PrivateFolder, true);
            }
        }
    }
}
