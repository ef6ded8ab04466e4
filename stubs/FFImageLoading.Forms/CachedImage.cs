// Stand-in for the FFImageLoading.Forms package: CachedImage, an image view whose web or file
// source is fetched through FFImageLoading's ImageService cache. The device program shows its Source.
using System;
using System.Collections.Generic;
using System.IO;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public class CachedImage : View
	{
		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage),
				propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).LoadSource());

		public static readonly BindableProperty AspectProperty =
			BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

		public static readonly BindableProperty CacheTypeProperty =
			BindableProperty.Create(nameof(CacheType), typeof(CacheType?), typeof(CachedImage));

		public static readonly BindableProperty CacheDurationProperty =
			BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage));

		public static readonly BindableProperty DownsampleToViewSizeProperty =
			BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

		public static readonly BindableProperty DownsampleHeightProperty =
			BindableProperty.Create(nameof(DownsampleHeight), typeof(double), typeof(CachedImage), 0d);

		public static readonly BindableProperty DownsampleWidthProperty =
			BindableProperty.Create(nameof(DownsampleWidth), typeof(double), typeof(CachedImage), 0d);

		public static readonly BindableProperty DownsampleUseDipUnitsProperty =
			BindableProperty.Create(nameof(DownsampleUseDipUnits), typeof(bool), typeof(CachedImage), false);

		public static readonly BindableProperty FadeAnimationEnabledProperty =
			BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool?), typeof(CachedImage));

		public static readonly BindableProperty ErrorPlaceholderProperty =
			BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

		public static readonly BindableProperty LoadingPlaceholderProperty =
			BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource Source
		{
			get => (ImageSource)GetValue(SourceProperty);
			set => SetValue(SourceProperty, value);
		}

		public Aspect Aspect
		{
			get => (Aspect)GetValue(AspectProperty);
			set => SetValue(AspectProperty, value);
		}

		public CacheType? CacheType
		{
			get => (CacheType?)GetValue(CacheTypeProperty);
			set => SetValue(CacheTypeProperty, value);
		}

		public TimeSpan? CacheDuration
		{
			get => (TimeSpan?)GetValue(CacheDurationProperty);
			set => SetValue(CacheDurationProperty, value);
		}

		public bool DownsampleToViewSize
		{
			get => (bool)GetValue(DownsampleToViewSizeProperty);
			set => SetValue(DownsampleToViewSizeProperty, value);
		}

		public double DownsampleHeight
		{
			get => (double)GetValue(DownsampleHeightProperty);
			set => SetValue(DownsampleHeightProperty, value);
		}

		public double DownsampleWidth
		{
			get => (double)GetValue(DownsampleWidthProperty);
			set => SetValue(DownsampleWidthProperty, value);
		}

		public bool DownsampleUseDipUnits
		{
			get => (bool)GetValue(DownsampleUseDipUnitsProperty);
			set => SetValue(DownsampleUseDipUnitsProperty, value);
		}

		public bool? FadeAnimationEnabled
		{
			get => (bool?)GetValue(FadeAnimationEnabledProperty);
			set => SetValue(FadeAnimationEnabledProperty, value);
		}

		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource ErrorPlaceholder
		{
			get => (ImageSource)GetValue(ErrorPlaceholderProperty);
			set => SetValue(ErrorPlaceholderProperty, value);
		}

		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource LoadingPlaceholder
		{
			get => (ImageSource)GetValue(LoadingPlaceholderProperty);
			set => SetValue(LoadingPlaceholderProperty, value);
		}

		/// <summary>
		/// The changes the XAML asks for on the loaded picture (e.g. a circle crop); nothing draws here.
		/// </summary>
		public List<ITransformation> Transformations { get; } = new List<ITransformation>();

		/// <summary>
		/// Loads the same source again past the caches, e.g. after the file behind it was replaced.
		/// </summary>
		public void ReloadImage()
		{
			var path = SourcePath(Source);
			if (path != null)
				ImageService.Instance.InvalidateCacheEntryAsync(path, FFImageLoading.Cache.CacheType.All);
			LoadSource();
		}

		/// <summary>
		/// Fetches the source into ImageService's caches, as the platform renderer does before it
		/// draws. A bundled image (a bare name) needs no fetch; a failed fetch is logged by
		/// ImageService and leaves the error placeholder on show.
		/// </summary>
		async void LoadSource()
		{
			var path = SourcePath(Source);
			if (path == null)
				return;

			try
			{
				await ImageService.Instance.LoadAsync(path, CacheType ?? FFImageLoading.Cache.CacheType.All);
			}
			catch (Exception)
			{
			}
		}

		static string SourcePath(ImageSource source)
		{
			switch (source)
			{
				case UriImageSource uri when uri.Uri != null:
					return uri.Uri.AbsoluteUri;
				case FileImageSource file when !string.IsNullOrEmpty(file.File) && Path.IsPathRooted(file.File):
					return file.File;
				default:
					return null;
			}
		}
	}
}
