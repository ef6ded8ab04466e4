// Stand-in for Plugin.Media.Abstractions: the media picker's interface, options and the file it
// hands back.
using System;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
	public enum PhotoSize
	{
		Small,
		Medium
	}

	public class PickMediaOptions
	{
		public int CompressionQuality { get; set; } = 100;
		public PhotoSize PhotoSize { get; set; }
	}

	public class StoreCameraMediaOptions
	{
		public bool? AllowCropping { get; set; }
		public int CompressionQuality { get; set; } = 100;
		public string Name { get; set; }
		public PhotoSize PhotoSize { get; set; }
		public bool SaveToAlbum { get; set; }
	}

	public interface IMedia
	{
		Task<bool> Initialize();
		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		bool IsPickPhotoSupported { get; }
		Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
	}

	/// <summary>A picked or taken photo, stored as a file in the app's data folder.</summary>
	public sealed class MediaFile : IDisposable
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		/// <summary>Holds no open stream; the file itself stays, as with the real plug-in.</summary>
		public void Dispose()
		{
		}
	}
}
