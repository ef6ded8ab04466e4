// Stand-in for Xamarin.Essentials.VersionTracking: the app's version trail is kept in the device's
// data folder (versiontracking.txt). As in Essentials, it is read and extended once per process, so
// IsFirstLaunchForCurrentVersion stays true for the whole first run of a version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;

namespace Xamarin.Essentials
{
	public static class VersionTracking
	{
		const string VersionsKey = "versions=";

		static readonly object s_Lock = new object();
		// Per data folder and version, so a fresh install or an upgrade in the same process counts.
		static readonly Dictionary<string, bool> s_FirstLaunch = new Dictionary<string, bool>();

		public static bool IsFirstLaunchForCurrentVersion
		{
			get
			{
				lock (s_Lock)
				{
					var key = DeviceHost.DataFolder + "|" + DeviceHost.VersionName + "|" + DeviceHost.VersionCode;
					if (!s_FirstLaunch.TryGetValue(key, out var first))
						s_FirstLaunch[key] = first = Track();
					return first;
				}
			}
		}

		/// <summary>Adds the current version to the trail; returns whether the version is new.</summary>
		static bool Track()
		{
			var path = Path.Combine(DeviceHost.DataFolder, "versiontracking.txt");
			var lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
			var versions = lines.Where(l => l.StartsWith(VersionsKey, StringComparison.Ordinal))
				.SelectMany(l => l.Substring(VersionsKey.Length).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
				.ToList();

			if (versions.Contains(DeviceHost.VersionName))
				return false;
			versions.Add(DeviceHost.VersionName);
			Directory.CreateDirectory(DeviceHost.DataFolder);
			File.WriteAllLines(path, new[] { VersionsKey + string.Join("|", versions) });
			return true;
		}
	}
}
