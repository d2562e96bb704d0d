// Stand-in for AuditApp.Android (the store rating prompt, not served here): a plain stand-in that
// counts the app's uses and, when the prompt would show, notes it in the console log (stderr); it
// never reports a rating.
using System;
using Android.App;

namespace AuditApp.Android
{
    public sealed class AndroidPlaystoreAudit
    {
        private int _uses;

        private AndroidPlaystoreAudit()
        {
        }

        public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();

        /// <summary>
        /// How many uses (calls of <see cref="Run"/>) come before the prompt.
        /// </summary>
        public int UsesUntilPrompt { get; set; } = 10;

        public bool IgnoreAppVersions { get; set; }

        /// <summary>
        /// Counts one use of the app. When the count reaches <see cref="UsesUntilPrompt"/> the prompt
        /// is due: the stand-in notes it, takes it as answered "later" and counts again from zero.
        /// </summary>
        public void Run(Activity activity)
        {
            if (++_uses >= UsesUntilPrompt)
            {
                Console.Error.WriteLine($"[AuditApp] After {_uses} uses the store rating prompt is due; it is answered \"later\", so no rating is reported.");
                _uses = 0;
            }
        }
    }
}
