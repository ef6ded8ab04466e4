// Stand-in for the platform part of Xamarin.Forms on Android (Xamarin.Forms.Platform.Android's Forms.Init and what it
// sets up): the platform services (main thread = the device's main-thread queue, timers, named sizes, hashes, URIs
// handed to the phone), the device info of the stand-in phone, the system resources and the store of
// Application.Properties in the app's data folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		static bool s_IsInitialized;

		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			if (!s_IsInitialized)
			{
				Log.Listeners.Add(new DelegateLogListener((category, message) => Trace.WriteLine(message, category)));
				DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
				DependencyService.Register<IDeserializer, PropertyStore>();
			}

			Device.PlatformServices = new AndroidPlatformServices();
			Device.Info = new AndroidDeviceInfo(activity);
			Device.SetIdiom(TargetIdiom.Phone);
			Ticker.SetDefault(null);
			s_IsInitialized = true;
		}

		sealed class AndroidPlatformServices : IPlatformServices
		{
			static readonly HashSet<Timer> s_Timers = new HashSet<Timer>();

			public bool IsInvokeRequired => !DeviceHost.IsMainThread;

			public string RuntimePlatform => Device.Android;

			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread(Action action) => DeviceHost.Post(action);

			public Ticker CreateTicker() => new AndroidTicker();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input)
			{
				using (var md5 = MD5.Create())
				{
					var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
					var text = new StringBuilder(hash.Length * 2);
					foreach (var b in hash)
						text.Append(b.ToString("x2"));
					return text.ToString();
				}
			}

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Small: return 14;
					case NamedSize.Medium: return 17;
					case NamedSize.Large: return 22;
					case NamedSize.Body: return 16;
					case NamedSize.Caption: return 12;
					case NamedSize.Header: return 96;
					case NamedSize.Subtitle: return 16;
					case NamedSize.Title: return 24;
					default:
						return typeof(InputView).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
				}
			}

			public Color GetNamedColor(string name) => Color.Default;

			/// <summary>Only the hosts the device maps are reachable, each at its mapped address.</summary>
			public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
			{
				if (!DeviceHost.Hosts.TryGetValue(uri.Host, out var address))
					throw new HttpRequestException("Unable to resolve host \"" + uri.Host + "\"");
				var target = new Uri(new Uri(address), uri.PathAndQuery);
				using (var client = new HttpClient())
				{
					var response = await client.GetAsync(target, cancellationToken).ConfigureAwait(false);
					response.EnsureSuccessStatusCode();
					return new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				}
			}

			public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore();

			public void OpenUriAction(Uri uri) => DeviceHost.Print("open " + uri.AbsoluteUri);

			/// <summary>Runs the callback on the main thread after each interval for as long as it returns true.</summary>
			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(state => DeviceHost.Post(() =>
				{
					if (callback())
					{
						timer.Change(interval, Timeout.InfiniteTimeSpan);
						return;
					}
					lock (s_Timers)
						s_Timers.Remove(timer);
					timer.Dispose();
				}));
				lock (s_Timers)
					s_Timers.Add(timer);
				timer.Change(interval, Timeout.InfiniteTimeSpan);
			}

			public void QuitApplication() => DeviceHost.Print("the app quits");

			/// <summary>No native view measures here: a line of text at the default size for what shows text.</summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
			{
				var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text ?? "";
				var width = Math.Min(text.Length * 8.0, double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint);
				return new SizeRequest(new Size(width, text.Length > 0 ? 20 : 0));
			}
		}

		/// <summary>The stand-in phone runs with animations off (as with Android's animator duration scale at 0):
		/// every animation jumps to its end on the main thread.</summary>
		sealed class AndroidTicker : Ticker
		{
			public override bool SystemEnabled => false;

			protected override void EnableTimer() => DeviceHost.Post(SendFinish);

			protected override void DisableTimer()
			{
			}
		}

		/// <summary>The window manager's screen at 2.625 pixels per unit, held upright.</summary>
		sealed class AndroidDeviceInfo : DeviceInfo
		{
			readonly global::Android.Graphics.Rect m_Bounds;

			public AndroidDeviceInfo(global::Android.Content.Context context)
			{
				m_Bounds = ((global::Android.Views.IWindowManager)context.GetSystemService(global::Android.Content.Context.WindowService)).CurrentWindowMetrics.Bounds;
				CurrentOrientation = DeviceOrientation.Portrait;
			}

			public override Size PixelScreenSize => new Size(m_Bounds.Width(), m_Bounds.Height());

			public override Size ScaledScreenSize => new Size(m_Bounds.Width() / ScalingFactor, m_Bounds.Height() / ScalingFactor);

			public override double ScalingFactor => 2.625;
		}

		/// <summary>The system resources every Application reads; no XAML here uses Device.Styles.</summary>
		sealed class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		/// <summary>Application.Properties, kept in the app's data folder across launches.</summary>
		sealed class PropertyStore : IDeserializer
		{
			static string FilePath => Path.Combine(DeviceHost.DataFolder, "PropertyStore.forms");

			public Task<IDictionary<string, object>> DeserializePropertiesAsync()
			{
				if (!File.Exists(FilePath))
					return Task.FromResult<IDictionary<string, object>>(null);
				try
				{
					using (var stream = File.OpenRead(FilePath))
						return Task.FromResult((IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream));
				}
				catch (Exception e) when (e is SerializationException || e is IOException)
				{
					Debug.WriteLine("Could not read Application.Properties: " + e.Message);
					return Task.FromResult<IDictionary<string, object>>(null);
				}
			}

			public Task SerializePropertiesAsync(IDictionary<string, object> properties)
			{
				Directory.CreateDirectory(DeviceHost.DataFolder);
				using (var stream = File.Create(FilePath))
					new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
				return Task.CompletedTask;
			}
		}

		/// <summary>The app's isolated storage: a folder in its data folder.</summary>
		sealed class IsolatedStore : IIsolatedStorageFile
		{
			static string Full(string path) => Path.Combine(DeviceHost.DataFolder, "isolated", path);

			public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
				OpenFileAsync(path, mode, access, FileShare.Read);

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
				return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
			}
		}
	}
}
