// Stand-in for Microsoft.AppCenter (analytics and crash reports, not served here): a plain
// stand-in that writes events and errors to the console log (stderr) instead of sending them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly HashSet<Type> StartedServices = new HashSet<Type>();

        /// <summary>
        /// Starts the given services (typeof(Analytics), typeof(Crashes)); services not started
        /// drop what they are given, as on the device.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (StartedServices)
            {
                foreach (Type service in services)
                {
                    if (StartedServices.Add(service))
                    {
                        Log($"{service.Name} started");
                        if (service == typeof(Crashes.Crashes))
                        {
                            Crashes.Crashes.ReportUnhandledExceptions();
                        }
                    }
                }
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (StartedServices)
            {
                return StartedServices.Contains(service);
            }
        }

        internal static void Log(string message)
        {
            Console.Error.WriteLine("[AppCenter] " + message);
        }

        internal static string Format(IDictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
            {
                return string.Empty;
            }
            return " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Writes the event and its properties to the console log.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
            {
                AppCenter.Log($"Event: {name}{AppCenter.Format(properties)}");
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// The crash that attachments are asked for.
    /// </summary>
    public class ErrorReport
    {
        public ErrorReport(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// A file sent with a crash report.
    /// </summary>
    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }

        public string Text { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text ?? string.Empty, FileName = fileName };
        }
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        /// <summary>
        /// Asked for the attachments of each crash report when the crash is written.
        /// </summary>
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        /// <summary>
        /// Writes a handled error and its properties to the console log.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
            {
                string stackTrace = exception.StackTrace == null ? string.Empty : Environment.NewLine + exception.StackTrace;
                AppCenter.Log($"Error: {exception.GetType().Name}: {exception.Message}{AppCenter.Format(properties)}{stackTrace}");
            }
        }

        /// <summary>
        /// Writes a crash report with its attachments when an exception goes unhandled.
        /// </summary>
        internal static void ReportUnhandledExceptions()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                var exception = args.ExceptionObject as Exception;
                AppCenter.Log($"Crash: {exception}");
                IEnumerable<ErrorAttachmentLog> attachments = GetErrorAttachments?.Invoke(new ErrorReport(exception));
                foreach (ErrorAttachmentLog attachment in attachments ?? Enumerable.Empty<ErrorAttachmentLog>())
                {
                    AppCenter.Log($"Crash attachment {attachment.FileName}: {attachment.Text}");
                }
            };
        }
    }
}
