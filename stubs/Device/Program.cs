// The device (no phone has this program): plays the phone for the app. It sets up DeviceHost (data folder, version,
// hosts, denied permissions, picture, push token), makes its own thread the app's main thread, runs MainActivity's
// create/start/resume as Android does, hands the app its push token, then reads one command a line from standard
// input, letting the app's main-thread work and running tasks settle after each before it prints the prompt "> ".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;

namespace ZennoRel.Device
{
	static class Program
	{
		const string Usage = @"usage: ZennoRel.Device [--data <folder>] [--version-name <name>] [--version-code <code>]
	[--host <name>=<base address>]... [--deny <Permission>[,<Permission>...]] [--picture <file>]
commands: screen | type <id> <text> | enter <id> | tap <id or text> | tap <row text>/<action> | back
	| pull [<id>] | sleep | resume | offline | online | wait <seconds> | quit";

		static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(200);
		static readonly TimeSpan SettleCap = TimeSpan.FromSeconds(30);

		static readonly Screen s_Screen = new Screen();
		static ZennoRel.Droid.MainActivity s_Activity;
		static bool s_Foreground;

		static int Main(string[] args)
		{
			DeviceHost.Hosts["messaging.service.example"] = "http://127.0.0.1:5080";
			DeviceHost.Hosts["sts.service.example"] = "http://127.0.0.1:5080";
			for (var i = 0; i < args.Length; i++)
			{
				var value = i + 1 < args.Length ? args[i + 1] : null;
				switch (value == null ? null : args[i++])
				{
					case "--data": DeviceHost.DataFolder = Path.GetFullPath(value); break;
					case "--version-name": DeviceHost.VersionName = value; break;
					case "--version-code": DeviceHost.VersionCode = value; break;
					case "--picture": DeviceHost.Picture = Path.GetFullPath(value); break;
					case "--deny":
						foreach (var permission in value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
							DeviceHost.DeniedPermissions.Add(permission);
						break;
					case "--host" when value.Contains('='):
						DeviceHost.Hosts[value.Substring(0, value.IndexOf('=')).Trim()] = value.Substring(value.IndexOf('=') + 1).Trim();
						break;
					default:
						Console.Error.WriteLine(Usage);
						return 2;
				}
			}
			Directory.CreateDirectory(DeviceHost.DataFolder);

			DeviceHost.MainThreadId = Environment.CurrentManagedThreadId;
			SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
			DeviceHost.Outside += Console.WriteLine;
			DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

			var commands = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					commands.Add(line);
				commands.CompleteAdding();
			}) { IsBackground = true }.Start();

			AsTheApp(Launch);
			while (true)
			{
				AsTheApp(Settle);
				Console.WriteLine("> ");
				string command;
				while (!commands.TryTake(out command, 20))
				{
					if (commands.IsCompleted)
					{
						command = "quit";
						break;
					}
					AsTheApp(() => Pump());
				}
				if (!AsTheApp(() => Run(command.Trim())))
					return 0;
			}
		}

		/// <summary>Android starts the app: the activity is created, started and resumed; then the phone hands the
		/// app its push token (one per install: kept in the data folder).</summary>
		static void Launch()
		{
			s_Activity = new ZennoRel.Droid.MainActivity();
			s_Activity.PerformCreate(null);
			s_Activity.PerformStart();
			s_Activity.PerformResume();
			s_Foreground = true;
			Settle();

			var tokenFile = Path.Combine(DeviceHost.DataFolder, "device-push-token");
			if (File.Exists(tokenFile))
				DeviceHost.PushToken = File.ReadAllText(tokenFile).Trim();
			else
				File.WriteAllText(tokenFile, DeviceHost.PushToken);
			var service = typeof(ZennoRel.Droid.MainActivity).Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && IsFirebaseMessagingService(t.BaseType));
			if (service == null)
			{
				Console.WriteLine("the app has no Firebase messaging service: no push token handed over");
				return;
			}
			var instance = Activator.CreateInstance(service, true);
			try
			{
				service.GetMethod("OnNewToken", new[] { typeof(string) }).Invoke(instance, new object[] { DeviceHost.PushToken });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
			Console.WriteLine("push token handed to the app: " + DeviceHost.PushToken);
		}

		static bool IsFirebaseMessagingService(Type type) =>
			type != null && (type.FullName == "Firebase.Messaging.FirebaseMessagingService" || IsFirebaseMessagingService(type.BaseType));

		/// <summary>Runs one command; false ends the program.</summary>
		static bool Run(string line)
		{
			var space = line.IndexOf(' ');
			var verb = space < 0 ? line : line.Substring(0, space);
			var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "":
					break;
				case "screen":
					foreach (var shown in s_Screen.Lines())
						Console.WriteLine(shown);
					break;
				case "type" when rest.Length > 0:
					var idEnd = rest.IndexOf(' ');
					s_Screen.Type(idEnd < 0 ? rest : rest.Substring(0, idEnd), idEnd < 0 ? "" : rest.Substring(idEnd + 1));
					break;
				case "enter" when rest.Length > 0:
					s_Screen.Enter(rest);
					break;
				case "tap" when rest.Length > 0:
					s_Screen.Tap(rest);
					break;
				case "pull":
					s_Screen.Pull(rest);
					break;
				case "back":
					if (DeviceHost.Dialogs.Count > 0)
					{
						DeviceHost.Dialogs[DeviceHost.Dialogs.Count - 1].Answer(null);
						break;
					}
					s_Activity.OnBackPressed();
					if (s_Activity.IsFinishing)
					{
						// Back on the app's first page: Android closes the activity.
						ToBackground();
						s_Activity.PerformDestroy();
						Settle();
						Console.WriteLine("the app closed");
						return false;
					}
					break;
				case "sleep":
					if (ToBackground())
						Console.WriteLine("the app is in the background");
					break;
				case "resume":
					if (!s_Foreground)
					{
						s_Activity.PerformStart();
						s_Activity.PerformResume();
						s_Foreground = true;
						Console.WriteLine("the app is in the foreground");
					}
					break;
				case "offline":
				case "online":
					DeviceHost.SetConnected(verb == "online");
					break;
				case "wait" when double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds):
					var until = Stopwatch.StartNew();
					while (until.Elapsed.TotalSeconds < seconds)
					{
						Pump();
						Thread.Sleep(10);
					}
					break;
				case "quit":
					ToBackground();
					Settle();
					return false;
				default:
					Console.WriteLine(Usage.Substring(Usage.IndexOf("commands:", StringComparison.Ordinal)));
					break;
			}
			return true;
		}

		/// <summary>The user leaves the app: the activity is paused and stopped.</summary>
		static bool ToBackground()
		{
			if (!s_Foreground)
				return false;
			s_Activity.PerformPause();
			s_Activity.PerformStop();
			s_Foreground = false;
			return true;
		}

		/// <summary>Runs the main thread's queued work and lets the screen follow; true when anything happened.</summary>
		static bool Pump()
		{
			var ran = DeviceHost.RunPending();
			return s_Screen.Update() | ran;
		}

		/// <summary>Lets the app settle: runs its main-thread work until nothing has run, no work is in flight and the
		/// thread pool has been idle for a while (at most SettleCap).</summary>
		static void Settle()
		{
			var total = Stopwatch.StartNew();
			var quiet = Stopwatch.StartNew();
			var completed = ThreadPool.CompletedWorkItemCount;
			while (true)
			{
				var active = Pump();
				var nowCompleted = ThreadPool.CompletedWorkItemCount;
				if (active || DeviceHost.IsBusy || ThreadPool.PendingWorkItemCount > 0 || nowCompleted != completed)
				{
					quiet.Restart();
					completed = nowCompleted;
				}
				else if (quiet.Elapsed >= Quiet)
					return;
				if (total.Elapsed >= SettleCap)
				{
					Console.WriteLine("(the app is still busy after " + SettleCap.TotalSeconds + " s)");
					return;
				}
				Thread.Sleep(5);
			}
		}

		/// <summary>Runs app code on the main thread; an exception escaping it crashes the app, as on Android.</summary>
		static bool AsTheApp(Func<bool> action)
		{
			try
			{
				return action();
			}
			catch (Exception e)
			{
				Console.WriteLine("the app crashed: " + e);
				Console.Out.Flush();
				Environment.Exit(1);
				return false;
			}
		}

		static void AsTheApp(Action action) => AsTheApp(() =>
		{
			action();
			return true;
		});

		/// <summary>Awaits on the main thread come back to it through the main-thread queue.</summary>
		sealed class MainThreadContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback callback, object state) => DeviceHost.Post(() => callback(state));

			public override void Send(SendOrPostCallback callback, object state)
			{
				if (DeviceHost.IsMainThread)
				{
					callback(state);
					return;
				}
				using (var done = new ManualResetEventSlim())
				{
					DeviceHost.Post(() =>
					{
						try
						{
							callback(state);
						}
						finally
						{
							done.Set();
						}
					});
					done.Wait();
				}
			}

			public override SynchronizationContext CreateCopy() => this;
		}

		/// <summary>Counts the app's HTTP requests in flight as work the device waits for.</summary>
		sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
		{
			public void OnNext(DiagnosticListener listener)
			{
				if (listener.Name == "HttpHandlerDiagnosticListener")
					listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
			}

			public void OnNext(KeyValuePair<string, object> e)
			{
				if (e.Key == "System.Net.Http.HttpRequestOut.Start")
					DeviceHost.BeginWork();
				else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
					DeviceHost.EndWork();
			}

			public void OnCompleted()
			{
			}

			public void OnError(Exception error)
			{
			}
		}
	}
}
