// Stand-in for Xamarin.Forms.Platform.Android: the platform services, screen, ticker and system styles that Forms.Init sets.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly Context _context;

        internal AndroidPlatformServices(Context context)
        {
            _context = context;
        }

        public bool IsInvokeRequired => !MainQueue.IsMainThread;

        /// <summary>
        /// Always light here; Forms on Android reads the device's night-mode setting and can report
        /// Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always queued, as Forms on Android posts to the main looper.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => MainQueue.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>
        /// Android's text sizes, in device-independent units.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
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
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, where Forms on Android looks named platform colors
        /// up in Android's resources.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile(DeviceFolderPath("files"));

        public void OpenUriAction(Uri uri) =>
            _context.StartActivity(new Intent().SetAction(Intent.ActionView).SetData(global::Android.Net.Uri.Parse(uri.ToString())));

        /// <summary>
        /// Views have no native measure on a device that draws nothing.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>
        /// Posts the callback after each interval while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                {
                    MainQueue.PostDelayed(Tick, interval);
                }
            }

            MainQueue.PostDelayed(Tick, interval);
        }

        public void QuitApplication() => (_context as Activity)?.Finish();

        private static string DeviceFolderPath(string name) => global::Android.DeviceFolder.SubFolder(name);

        private sealed class IsolatedStorageFile : IIsolatedStorageFile
        {
            private readonly string _root;

            internal IsolatedStorageFile(string root)
            {
                _root = root;
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Path.Combine(_root, path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(_root, path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(_root, path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Path.Combine(_root, path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Path.Combine(_root, path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Path.Combine(_root, path), mode, access, share));
        }
    }

    /// <summary>
    /// The stand-in device's screen: 1080 x 1920 pixels at density 3, held upright.
    /// </summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        internal const double Density = 3;

        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / Density, 1920 / Density);

        public override double ScalingFactor => Density;
    }

    /// <summary>
    /// Animations are off on the stand-in device (it draws nothing), so Forms runs each animation
    /// straight to its end; while enabled the ticker still signals every 16 ms on the main queue.
    /// </summary>
    internal sealed class AndroidTicker : Ticker
    {
        private bool _enabled;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            _enabled = true;
            MainQueue.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer() => _enabled = false;

        private void Tick()
        {
            if (_enabled)
            {
                SendSignals();
                MainQueue.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
            }
        }
    }

    /// <summary>
    /// The Device.Styles keys, as Android's text appearances.
    /// </summary>
    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            { Device.Styles.TitleStyleKey, LabelStyle(24) },
            { Device.Styles.SubtitleStyleKey, LabelStyle(16) },
            { Device.Styles.BodyStyleKey, LabelStyle(14) },
            { Device.Styles.CaptionStyleKey, LabelStyle(12) },
            { Device.Styles.ListItemTextStyleKey, LabelStyle(16) },
            { Device.Styles.ListItemDetailTextStyleKey, LabelStyle(14) },
        };

        /// <summary>
        /// Fixed sizes with no other setter; Forms on Android builds these styles from the current
        /// theme's text appearances.
        /// </summary>
        private static Style LabelStyle(double fontSize) => new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } },
        };
    }
}
