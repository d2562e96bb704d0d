using System;
using System.IO;
using System.Threading;
using LoneWolf.Droid;
using LoneWolf.Droid.DAL;
using Stubs;
using Xunit;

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

        /// <summary>
        /// Starts the app as the launcher does, on the private folder the platform has now.
        /// </summary>
        protected static MainActivity StartApp()
        {
            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            Host.RunUntilIdle();
            return activity;
        }

        /// <summary>
        /// Runs the app until <paramref name="done"/> holds: rolls and servers answer late, and a
        /// file the server is still writing does not hold yet.
        /// </summary>
        protected static void RunUntil(Func<bool> done)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!Holds(done))
            {
                Assert.True(DateTime.UtcNow < deadline, "The app did not get there:" + Environment.NewLine + Host.Render());
                Thread.Sleep(20);
                Host.RunUntilIdle();
            }
        }

        private static bool Holds(Func<bool> done)
        {
            try
            {
                return done();
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(PrivateFolder))
            {
                Directory.Delete(PrivateFolder, true);
            }
        }
    }
}
