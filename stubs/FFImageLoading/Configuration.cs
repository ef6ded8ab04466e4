// Stand-in for FFImageLoading.Config.Configuration, the image loader's settings that the app's heads
// pass to ImageService.Initialize, and the small core types that the app and the
// FFImageLoading.Forms/.Transformations stand-ins name.
using System;
using System.Net.Http;
using FFImageLoading.Helpers;
using FFImageLoading.Work;

namespace FFImageLoading.Config
{
	public class Configuration
	{
		/// <summary>The client images are downloaded with; null: a client of the loader's own.</summary>
		public HttpClient HttpClient { get; set; }
		public IMiniLogger Logger { get; set; }
		/// <summary>Bytes; 0 lets the loader choose.</summary>
		public int MaxMemoryCacheSize { get; set; }
		public bool BitmapOptimizations { get; set; } = true;
		public bool FadeAnimationEnabled { get; set; } = true;
		public bool FadeAnimationForCachedImages { get; set; }
		public int FadeAnimationDuration { get; set; } = 300;
		public bool TransformPlaceholders { get; set; } = true;
		public InterpolationMode DownsampleInterpolationMode { get; set; } = InterpolationMode.Default;
		/// <summary>Seconds.</summary>
		public int HttpHeadersTimeout { get; set; } = 15;
		/// <summary>Seconds.</summary>
		public int HttpReadTimeout { get; set; } = 30;
		public bool VerbosePerformanceLogging { get; set; }
		public bool VerboseMemoryCacheLogging { get; set; }
		public bool VerboseLoadingCancelledLogging { get; set; }
		public bool VerboseLogging { get; set; }
		public int SchedulerMaxParallelTasks { get; set; } = 4;
		public TimeSpan DiskCacheDuration { get; set; } = TimeSpan.FromDays(30);
		public bool ExecuteCallbacksOnUIThread { get; set; }
		public bool StreamChecksumsAsKeys { get; set; } = true;
	}
}

namespace FFImageLoading.Work
{
	/// <summary>A change the XAML asks for on a loaded image (e.g. a circle crop).</summary>
	public interface ITransformation
	{
	}

	public enum InterpolationMode
	{
		Default = 0
	}
}

namespace FFImageLoading.Cache
{
	public enum CacheType
	{
		Memory,
		Disk,
		All
	}
}

namespace FFImageLoading.Helpers
{
	public interface IMiniLogger
	{
		void Debug(string message);
		void Error(string errorMessage);
		void Error(string errorMessage, Exception ex);
	}
}
