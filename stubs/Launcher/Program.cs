// Stand-in for the Android system's start of the app: picks the app's private folder (the
// environment variable LONEWOLF_DATA_DIR, by default .run/data below the working folder), creates
// MainActivity and calls its OnCreate and then OnStart as Android does, and hands the console to
// the renderer until quit (which puts the app to sleep) or the end of the input.
using System;
using System.IO;
using LoneWolf.Droid;
using Stubs;

namespace Launcher
{
    public static class Program
    {
        public static void Main()
        {
            string privateFolder = Environment.GetEnvironmentVariable("LONEWOLF_DATA_DIR");
            if (string.IsNullOrEmpty(privateFolder))
            {
                privateFolder = Path.Combine(Directory.GetCurrentDirectory(), ".run", "data");
            }

            Host.Start(privateFolder);
            Console.WriteLine($"Private folder: {Host.PrivateFolder}");
            Console.WriteLine("Type a number shown in [ ] to tap it, a number and text to type or pick, row N to tap a row, drag N M to move row N to row M, back, or quit.");

            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            Host.RunConsole(Console.In, Console.Out);
        }
    }
}
