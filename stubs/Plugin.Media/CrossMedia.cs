// Stand-in for Plugin.Media's CrossMedia and the Android gallery/camera behind it: the picture the
// device hands back (DeviceHost.Picture) is copied into the app's data folder, as the real plug-in
// copies it into the app's storage; no picture means the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
	public static class CrossMedia
	{
		static readonly Lazy<IMedia> s_Implementation = new Lazy<IMedia>(() => new DeviceMedia());

		public static IMedia Current => s_Implementation.Value;
	}

	sealed class DeviceMedia : IMedia
	{
		public Task<bool> Initialize() => Task.FromResult(true);

		public bool IsCameraAvailable => true;
		public bool IsTakePhotoSupported => true;
		public bool IsPickPhotoSupported => true;

		public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
		{
			return Task.FromResult(Copy("Pictures", "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg"));
		}

		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
		{
			var name = string.IsNullOrWhiteSpace(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg" : options.Name;
			return Task.FromResult(Copy("Pictures", name));
		}

		MediaFile Copy(string folder, string name)
		{
			var picture = DeviceHost.Picture;
			if (string.IsNullOrEmpty(picture)) return null;

			var directory = Path.Combine(DeviceHost.DataFolder, folder);
			Directory.CreateDirectory(directory);
			var target = Path.Combine(directory, Path.GetFileName(name));
			File.Copy(picture, target, true);
			return new MediaFile(target);
		}
	}
}
