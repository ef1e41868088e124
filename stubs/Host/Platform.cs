// Stands in for Xamarin.Forms' platform (what Xamarin.Forms.Platform.Android gives a phone):
// the main-thread loop, Device.PlatformServices and the system resources.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenlaDor.Host
{
	/// <summary>
	/// The phone's UI thread: one thread running queued work in order. It is the
	/// SynchronizationContext of that thread, so the app's awaits come back to it.
	/// </summary>
	public class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		public readonly Thread Thread;
		public Action<Exception> Crashed;

		public MainLoop()
		{
			Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			Thread.Start();
		}

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var work in queue.GetConsumingEnumerable())
			{
				try
				{
					work();
				}
				catch (Exception e)
				{
					// On a phone an exception thrown on the UI thread ends the app; here it is shown.
					Crashed?.Invoke(e);
				}
			}
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			queue.Add(() => d(state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == Thread)
				d(state);
			else
				Run(() => { d(state); return 0; });
		}

		public override SynchronizationContext CreateCopy()
		{
			return this;
		}

		/// <summary>
		/// Runs f on the loop and waits for its result, at most 10 seconds.
		/// </summary>
		public T Run<T>(Func<T> f)
		{
			var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			queue.Add(() =>
			{
				try
				{
					done.SetResult(f());
				}
				catch (Exception e)
				{
					done.SetException(e);
				}
			});
			if (!done.Task.Wait(TimeSpan.FromSeconds(10)))
				throw new TimeoutException("the app does not answer (its main thread is busy)");
			return done.Task.GetAwaiter().GetResult();
		}
	}

	/// <summary>
	/// Device.PlatformServices of an Android phone whose UI thread is the MainLoop.
	/// </summary>
	public class PlatformServices : IPlatformServices
	{
		static readonly HttpClient http = new HttpClient();
		readonly MainLoop loop;
		readonly Action<string> print;

		public PlatformServices(MainLoop loop, Action<string> print)
		{
			this.loop = loop;
			this.print = print;
		}

		public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;

		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public string RuntimePlatform => Device.Android;

		public void BeginInvokeOnMainThread(Action action)
		{
			loop.Post(_ => action(), null);
		}

		public Ticker CreateTicker()
		{
			return new LoopTicker(loop);
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public string GetHash(string input)
		{
			return GetMD5Hash(input);
		}

		public string GetMD5Hash(string input)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
		}

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			// Nothing is drawn, so every named size is the default text size.
			return 14;
		}

		public Color GetNamedColor(string name)
		{
			return Color.Default;
		}

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			return http.GetStreamAsync(uri, cancellationToken);
		}

		public IIsolatedStorageFile GetUserStoreForApplication()
		{
			// UriImageSource takes its cache from here when the type is first used.
			return new FolderStore(Path.Combine(Path.GetTempPath(), "zenlador-host-store"));
		}

		public void OpenUriAction(Uri uri)
		{
			print("browser: " + uri);
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => loop.Post(__ =>
			{
				if (callback())
					timer.Change(interval, Timeout.InfiniteTimeSpan);
				else
					timer.Dispose();
			}, null), null, interval, Timeout.InfiniteTimeSpan);
		}

		public void QuitApplication()
		{
		}

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			return new SizeRequest();
		}
	}

	/// <summary>
	/// The app's private storage, a folder.
	/// </summary>
	public class FolderStore : IIsolatedStorageFile
	{
		readonly string root;

		public FolderStore(string root)
		{
			this.root = root;
		}

		public Task CreateDirectoryAsync(string path)
		{
			Directory.CreateDirectory(Path.Combine(root, path));
			return Task.CompletedTask;
		}

		public Task<bool> GetDirectoryExistsAsync(string path)
		{
			return Task.FromResult(Directory.Exists(Path.Combine(root, path)));
		}

		public Task<bool> GetFileExistsAsync(string path)
		{
			return Task.FromResult(File.Exists(Path.Combine(root, path)));
		}

		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
		{
			return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));
		}

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
		{
			return OpenFileAsync(path, mode, access, FileShare.Read);
		}

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
		{
			Directory.CreateDirectory(root);
			return Task.FromResult<Stream>(new FileStream(Path.Combine(root, path), mode, access, share));
		}
	}

	/// <summary>
	/// Animation ticks, sent on the loop about 60 times a second while an animation runs.
	/// </summary>
	public class LoopTicker : Ticker
	{
		readonly MainLoop loop;
		Timer timer;

		public LoopTicker(MainLoop loop)
		{
			this.loop = loop;
		}

		protected override void EnableTimer()
		{
			timer = new Timer(_ => loop.Post(__ => SendSignals(-1), null), null, 16, 16);
		}

		protected override void DisableTimer()
		{
			timer?.Dispose();
			timer = null;
		}
	}

	/// <summary>
	/// The platform's system styles; the app uses none of them.
	/// </summary>
	public class SystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			return new ResourceDictionary();
		}
	}
}
