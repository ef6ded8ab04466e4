// Stand-in for Mono.Android's Android.Graphics Bitmap and BitmapFactory, backed by SkiaSharp (Android
// draws with Skia too): decode a picture file, cut a part out of it, compress it to JPEG or PNG.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		SKBitmap m_Bitmap;

		internal Bitmap(SKBitmap bitmap)
		{
			m_Bitmap = bitmap;
		}

		public int Width => Native.Width;

		public int Height => Native.Height;

		SKBitmap Native => m_Bitmap ?? throw new InvalidOperationException("Can't call on a recycled bitmap");

		/// <summary>A copy of the given part of the source; the part must lie inside it.</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
		{
			if (x < 0 || y < 0) throw new ArgumentException("x and y must be >= 0");
			if (width <= 0 || height <= 0) throw new ArgumentException("width and height must be > 0");
			if (x + width > source.Width) throw new ArgumentException("x + width must be <= bitmap.width()");
			if (y + height > source.Height) throw new ArgumentException("y + height must be <= bitmap.height()");
			using (var part = new SKBitmap())
			{
				if (!source.Native.ExtractSubset(part, SKRectI.Create(x, y, width, height)))
					throw new ArgumentException("the part could not be read");
				return new Bitmap(part.Copy());
			}
		}

		/// <summary>Writes the bitmap to the stream; quality 0-100 (JPEG only).</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (quality < 0 || quality > 100) throw new ArgumentException("quality must be 0..100");
			using (var image = SKImage.FromBitmap(Native))
			using (var data = image.Encode(format.Format, quality))
			{
				if (data == null) return false;
				data.SaveTo(stream);
				return true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			m_Bitmap?.Dispose();
			m_Bitmap = null;
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			CompressFormat(SKEncodedImageFormat format)
			{
				Format = format;
			}

			internal SKEncodedImageFormat Format { get; }

			public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
		}
	}

	public static class BitmapFactory
	{
		/// <summary>The decoded picture, or null when the file is missing or not a picture.</summary>
		public static Bitmap DecodeFile(string pathName)
		{
			if (!File.Exists(pathName)) return null;
			var bitmap = SKBitmap.Decode(pathName);
			return bitmap == null ? null : new Bitmap(bitmap);
		}
	}
}
