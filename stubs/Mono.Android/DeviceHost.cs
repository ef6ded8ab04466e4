// Stand-in only (stubs/Mono.Android): the link between the Android stand-in and the device program
// (stubs/Device). No phone has this class; the device (or a test) sets it up before MainActivity
// starts, and the stand-ins of the platform and of the plug-ins read it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android.App
{
	public static class DeviceHost
	{
		/// <summary>The app's private data folder: a fresh folder is a fresh install.</summary>
		public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "zennorel-device");

		public static string PackageName { get; set; } = "com.zennorel.app";
		public static string VersionName { get; set; } = "1.0.0";
		public static string VersionCode { get; set; } = "1";

		/// <summary>Host name → base address requests to it are sent to, e.g.
		/// "messaging.service.example" → "http://127.0.0.1:5080". Other hosts are unreachable.</summary>
		public static IDictionary<string, string> Hosts { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Permissions the user denies, by Plugin.Permissions name ("Storage", "Camera").</summary>
		public static ISet<string> DeniedPermissions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Path of the picture that the gallery and the camera hand back; null: the user cancels.</summary>
		public static string Picture { get; set; }

		/// <summary>The push token that the phone hands the app.</summary>
		public static string PushToken { get; set; } = "push-token-" + Guid.NewGuid().ToString("N").Substring(0, 12);

		public static bool IsConnected { get; private set; } = true;
		public static event Action<bool> ConnectivityChanged;

		public static void SetConnected(bool connected)
		{
			if (IsConnected == connected) return;
			IsConnected = connected;
			ConnectivityChanged?.Invoke(connected);
		}

		/// <summary>What the phone does outside the app, one line each ("open https://…", "dial …").</summary>
		public static event Action<string> Outside;

		public static void Print(string line)
		{
			var handler = Outside;
			if (handler != null) handler(line); else Console.WriteLine(line);
		}

		/// <summary>Work queued for the main thread; the device runs it between commands.</summary>
		static readonly ConcurrentQueue<Action> s_MainQueue = new ConcurrentQueue<Action>();

		public static int MainThreadId { get; set; } = -1;

		public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == MainThreadId;

		public static void Post(Action action) => s_MainQueue.Enqueue(action);

		/// <summary>Work in flight off the main thread (an HTTP call, say); the device waits for it to end.</summary>
		static int s_Busy;

		public static bool IsBusy => Volatile.Read(ref s_Busy) > 0;

		public static void BeginWork() => Interlocked.Increment(ref s_Busy);

		public static void EndWork() => Interlocked.Decrement(ref s_Busy);

		/// <summary>A dialog the app shows (an alert, an action sheet): its texts and buttons; Answer(button)
		/// is the user's tap, Answer(null) dismisses it (back).</summary>
		public sealed class Dialog
		{
			public string Title { get; set; }
			public string Message { get; set; }
			public IList<string> Buttons { get; set; }
			public Action<string> Answer { get; set; }
		}

		/// <summary>The dialogs open on the screen, the newest last; the device shows them and taps their buttons.</summary>
		public static IList<Dialog> Dialogs { get; } = new List<Dialog>();

		/// <summary>Runs what is queued for the main thread; returns whether anything ran.</summary>
		public static bool RunPending()
		{
			var ran = false;
			while (s_MainQueue.TryDequeue(out var action))
			{
				ran = true;
				action();
			}
			return ran;
		}
	}
}
