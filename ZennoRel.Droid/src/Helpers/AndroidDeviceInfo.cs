/*
 * Reports device and app facts to the shared code on Android: app version, screen size,
 * manufacturer, OS, orientation and a device identifier. DeviceId keeps its first usable value in
 * m_Id. It tries the Build.SERIAL field over JNI first and then the Android ID setting.
 * GenerateDeviceGuid hashes that identifier with SHA-512, keeps 16 bytes and sets the version-4
 * bits to make a Guid. Screen size and orientation query the window manager service on every call.
 */
using System;
using System.Linq;
using Android;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Views;
using AndroidX.Core.Content.PM;
using ZennoRel.Portable;
using Java.Interop;
using MobileApps.Core.Enums;
using MobileApps.Core.Interfaces;
using Xamarin.Forms.Internals;
using Android.Util;

namespace ZennoRel.Droid.Helpers
{

    [Preserve(AllMembers = true)]
    public class AndroidDeviceInfo : IDeviceInformation
	{
		/// <summary>
		/// Peer-member table for android.os.Build, used by GetSerialField to read the static SERIAL
		/// field through JNI by its name and Java type signature.
		/// </summary>
		private static readonly JniPeerMembers s_BuildMembers = new XAPeerMembers("android/os/Build", typeof(Build));

		/// <summary>
		/// Holds the identifier once DeviceId has found one that is not blank; an empty value means
		/// it has not been looked up yet.
		/// </summary>
		private string m_Id = string.Empty;

		public string AppVersionCode
		{
			get
			{
				var info = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(
					Android.App.Application.Context.PackageName, 0);

                // The long version code combines the int version code with its major part; a null
                // package info gives an empty string.
                return info == null ? string.Empty : PackageInfoCompat.GetLongVersionCode(info).ToString();
			}
		}

		public string AppVersionName => Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(
			Android.App.Application.Context.PackageName, 0).VersionName;

		public string DeviceId
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(m_Id))
					return m_Id;

				m_Id = GetSerialField();

				// A blank serial, "unknown" or "0" counts as missing, so the code falls through to
				// the Android ID setting.
				if (!string.IsNullOrWhiteSpace(m_Id) && m_Id != "unknown" && m_Id != "0")
				{
					return m_Id;
				}

				try
				{
					// Uses the current activity when there is one, otherwise the application
					// context.
					var context = ((Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity) ?? Android.App.Application.Context);

					m_Id = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
				}
				catch (Exception ex)
				{
					// If this fails, m_Id still holds the rejected serial value, and that value is
					// returned.
					Android.Util.Log.Warn("DeviceInfo", "Unable to get m_Id: " + ex);
				}
				return m_Id;
			}
		}

		public double DeviceScreenHeight => Convert.ToDouble(WindowManager.CurrentWindowMetrics.Bounds.Height());

		public double DeviceScreenWidth => Convert.ToDouble(WindowManager.CurrentWindowMetrics.Bounds.Width());

		public Guid GenerateDeviceGuid => CreateGuid(DeviceId);

		public bool IsSimulator => Build.Product.Equals("google_sdk");

		public bool IsTablet
		{
			get
			{
				var telephonyService = TelephonyManager;
				if (telephonyService == null)
					return false;

				// With no telephony service the device is not a tablet; a service whose phone type
				// is None has no voice radio, so the device counts as a tablet.
				return telephonyService.PhoneType == PhoneType.None;
			}
		}

		public string Manufacturer => Build.Manufacturer;

		public string Model => Build.Model;
		public string OperatingSystem => $"{Build.VERSION.Release} - SDK: {Build.VERSION.SdkInt}";

		public OperatingSystemType OS => OperatingSystemType.Android;

		public string PackageName => Android.App.Application.Context.PackageName;

		private static TelephonyManager TelephonyManager =>
			Android.App.Application.Context.ApplicationContext.GetSystemService(Context.TelephonyService) as
				TelephonyManager;

		private static IWindowManager WindowManager => Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

		public static Guid CreateGuid(string text)
		{
			// SHA-512 gives 64 bytes and only the first 16 are kept, the size a Guid needs. Equal
			// text therefore always gives the same Guid.
			return CreateGuidWithVersion4(text.Sha512Bytes().Take(16).ToArray());
		}


		public DeviceOrientations GetOrientation()
		{
			var rotation = WindowManager.DefaultDisplay.Rotation;
			switch (rotation)
			{
				case SurfaceOrientation.Rotation0:
					return DeviceOrientations.Portrait;
				case SurfaceOrientation.Rotation90:
					return DeviceOrientations.Landscape_Right;
				case SurfaceOrientation.Rotation180:
					return DeviceOrientations.Portrait_Down;
				case SurfaceOrientation.Rotation270:
					return DeviceOrientations.Landscape;
				default:
					return DeviceOrientations.Unknown;
			}
		}

        private static Guid CreateGuidWithVersion4(byte[] bytes)
		{
			var b = bytes.CloneArray();
			// In the byte-array Guid constructor, byte 7 is the high byte of the third group, so
			// its top nibble is the version digit. For example 0xAB becomes (0xAB & 0x0F) | 0x40 =
			// 0x4B, which shows as version 4. The input is copied first, so the caller's array is
			// left unchanged.
			b[7] = (byte)((b[7] & 0x0F) | 0x40);
			return new Guid(b);
		}

		private static string GetSerialField()
		{
			try
			{
				var serial = s_BuildMembers.StaticFields.GetObjectValue("SERIAL.Ljava/lang/String;");
				// TransferLocalRef hands the local JNI reference to the call, so it is released
				// once the string has been read.
				return JNIEnv.GetString(serial.Handle, JniHandleOwnership.TransferLocalRef);
			}
			catch
			{
				// Any JNI failure returns an empty string, which DeviceId treats as a missing
				// serial.
				return string.Empty;
			}
		}
	}

	internal static class Extentions
	{
		public static T[] CloneArray<T>(this T[] original)
		{
			var newItems = new T[original.Length];
			Array.Copy(original, newItems, original.Length);
			return newItems;
		}

		public static byte[] Sha512Bytes(this string tekst)
		{
			// ASCII encoding turns every non-ASCII character into '?', so texts that differ only
			// in such characters give the same hash.
			var encoding = new System.Text.ASCIIEncoding();
			byte[] data = encoding.GetBytes(tekst);
			using (var hasher = new System.Security.Cryptography.SHA512Managed())
			{
				return hasher.ComputeHash(data);
			}
		}
	}
}
