// Stand-in for the Xamarin.Forms Android platform services (Device.PlatformServices, set by
// Forms.Init on Android): the UI loop, timers, named sizes, opening addresses (printed), hashes,
// streams from the network, and a store of files in the app's private folder.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs
{
    /// <summary>
    /// Answers Xamarin.Forms' platform queries for a console run. Main-thread checks, posted
    /// actions, timers and animation ticks all go through the one UiLoop given to the constructor,
    /// and the file store resolves each path below the host's private folder.
    /// </summary>
    internal sealed class ConsolePlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly UiLoop _loop;

        public ConsolePlatformServices(UiLoop loop)
        {
            _loop = loop;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != _loop.Thread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, unlike Android, where Forms reads the theme from the current
        /// configuration's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            _loop.Post(_ => action(), null);
        }

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// The sizes Android gives the named font sizes, in scaled pixels.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return targetElementType != null && (typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType)) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new PrivateFolderStorage(Host.PrivateFolder);

        /// <summary>
        /// There is no browser here: the address is printed for the reader to open.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Host.Output.WriteLine($"[opens {uri.AbsoluteUri}]");
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            _loop.StartTimer(interval, callback);
        }

        public void QuitApplication()
        {
            Host.Quit();
        }

        /// <summary>
        /// A text-cell estimate: 8 units a character on one line, 20 a line.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Unlike Android, which measures the native view, the width is the text at 8 units a
            // character, at least 40 and at most the constraint. For example, 30 characters in a
            // 100-wide constraint give width 100, ceil(240 / 100) = 3 lines, and a height of 60.
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? string.Empty;
            double width = Math.Min(Math.Max(text.Length * 8, 40), double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint);
            double lines = Math.Max(1, Math.Ceiling(text.Length * 8 / Math.Max(width, 1)));
            return new SizeRequest(new Size(width, lines * 20));
        }
    }

    /// <summary>
    /// The stand-in phone's screen: 1080 x 1920 pixels at 420 dpi.
    /// </summary>
    internal sealed class ConsoleDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>
    /// Drives Xamarin.Forms animations from the UI loop, a tick every 16 ms while enabled.
    /// </summary>
    internal sealed class LoopTicker : Ticker
    {
        private readonly UiLoop _loop;
        private bool _enabled;

        public LoopTicker(UiLoop loop)
        {
            _loop = loop;
        }

        protected override void EnableTimer()
        {
            if (_enabled)
            {
                return;
            }
            _enabled = true;
            _loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (_enabled)
                {
                    SendSignals();
                }
                return _enabled;
            });
        }

        protected override void DisableTimer()
        {
            _enabled = false;
        }
    }

    /// <summary>
    /// Files below the app's private folder, for the Xamarin.Forms caches.
    /// </summary>
    internal sealed class PrivateFolderStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public PrivateFolderStorage(string root)
        {
            _root = root;
        }

        private string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
