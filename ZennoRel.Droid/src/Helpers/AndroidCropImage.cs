using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Xamarin.Forms.Internals;
using ZennoRel.Portable.Interfaces;

namespace ZennoRel.Droid.Helpers
{
    /// <summary>
    /// Cuts the largest centred square out of a picture and hands it back as JPEG bytes.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AndroidCropImage : ICropImage
    {
        private const int JpegQuality = 90;

        /// <summary>
        /// Null when the file is missing or is not a picture.
        /// </summary>
        public Task<byte[]> CropImageFromOriginalToBytes(string filePath)
        {
            return Task.Run(() =>
            {
                using (var original = BitmapFactory.DecodeFile(filePath))
                {
                    if (original == null)
                        return null;

                    // A 400 x 300 picture gives the 300 x 300 square starting at x = 50.
                    var size = Math.Min(original.Width, original.Height);
                    using (var square = Bitmap.CreateBitmap(original, (original.Width - size) / 2, (original.Height - size) / 2, size, size))
                    using (var stream = new MemoryStream())
                    {
                        return square.Compress(Bitmap.CompressFormat.Jpeg, JpegQuality, stream) ? stream.ToArray() : null;
                    }
                }
            });
        }
    }
}
