// Host stand-in: what Xamarin.Forms.Forms.Init gives the app on a phone (platform services, system
// resources, the store of Application.Properties), for a desktop console with one UI thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorroVik.Host
{
    /// <summary>The app's UI thread: runs posted work one item at a time, with its own synchronization context.</summary>
    public class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int busy;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public DateTime LastWork { get; private set; } = DateTime.Now;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) d(state);
            else Invoke(() => d(state));
        }

        public void Enqueue(Action action)
        {
            Interlocked.Increment(ref busy);
            queue.Add(action);
        }

        public void Invoke(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            Enqueue(() => { try { action(); done.SetResult(true); } catch (Exception e) { done.SetException(e); } });
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until no work was posted for the given quiet time (or the limit passes).</summary>
        public void WaitIdle(int quietMs = 300, int limitMs = 15000)
        {
            var start = DateTime.Now;
            while ((DateTime.Now - start).TotalMilliseconds < limitMs)
            {
                if (Volatile.Read(ref busy) == 0 && (DateTime.Now - LastWork).TotalMilliseconds >= quietMs)
                    return;
                Thread.Sleep(20);
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                // An exception from posted work is printed and the loop goes on, whereas on
                // Android an unhandled exception on the main thread ends the app.
                try { action(); }
                catch (Exception e) { Console.WriteLine("! " + e); }
                LastWork = DateTime.Now;
                Interlocked.Decrement(ref busy);
            }
        }
    }

    public class HostPlatformServices : IPlatformServices
    {
        readonly UiThread ui;

        public HostPlatformServices(UiThread ui) { this.ui = ui; }

        public bool IsInvokeRequired => !ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, while a phone follows the system's dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Enqueue(action);

        public Ticker CreateTicker() => new HostTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>
        /// These are fixed sizes, with targetElementType and useOldSizes ignored; Default and
        /// Medium fall to the last arm and give 15, while Android derives sizes from the device's
        /// text settings.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 22, NamedSize.Title => 24, _ => 15 };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new HostStorage();

        /// <summary>The desktop browser that stands for Android's: prints the page's text.</summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("[browser] " + uri);
            try
            {
                using var client = new HttpClient();
                string html = client.GetStringAsync(uri).GetAwaiter().GetResult();
                LastBrowsedText = Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), @"\s+", " ").Trim();
            }
            catch (Exception e)
            {
                LastBrowsedText = e.GetBaseException().Message;
            }
            Console.WriteLine("[browser] " + LastBrowsedText);
        }

        public static string LastBrowsedText { get; private set; }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Enqueue(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures 100 by 20 whatever the constraints, while a renderer measures the
        /// native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));
    }

    class HostTicker : Ticker
    {
        readonly UiThread ui;
        Timer timer;

        public HostTicker(UiThread ui) { this.ui = ui; }

        protected override void EnableTimer() =>
            timer = new Timer(_ => ui.Enqueue(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    /// <summary>The app's isolated store (image cache) in the data folder's Cache folder.</summary>
    class HostStorage : IIsolatedStorageFile
    {
        static string Full(string path) => System.IO.Path.Combine(PCLStorage.FileSystem.AppDataPath, "Cache", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class HostSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so system styles that the Android platform supplies, such as
        /// the Device.Styles keys, do not resolve here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in a file of the app's data folder, as the phone keeps them.</summary>
    class HostPropertiesStore : IDeserializer
    {
        static string PathOfStore => System.IO.Path.Combine(PCLStorage.FileSystem.AppDataPath, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(PathOfStore))
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            using var stream = File.OpenRead(PathOfStore);
            var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
            return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using var stream = File.Create(PathOfStore);
            new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}
