// Stand-in for Mono.Android's Android.Content.PM: the package manager, answering for the one installed
// app from the device's package name and version (DeviceHost), and the enums the head names.
using System;
using Android.App;

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400
	}

	public enum Permission
	{
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Portrait = 1
	}

	[Flags]
	public enum PackageInfoFlags
	{
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
		public long LongVersionCode { get; internal set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		/// <summary>Only the app itself is installed on this phone.</summary>
		public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (!string.Equals(packageName, DeviceHost.PackageName, StringComparison.Ordinal))
				throw new NameNotFoundException(packageName);
			return new PackageInfo
			{
				VersionName = DeviceHost.VersionName,
				LongVersionCode = long.Parse(DeviceHost.VersionCode)
			};
		}

		public class NameNotFoundException : Android.Util.AndroidException
		{
			public NameNotFoundException(string name) : base(name)
			{
			}
		}
	}
}
