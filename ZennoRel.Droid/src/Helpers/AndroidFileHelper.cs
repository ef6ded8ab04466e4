using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using ZennoRel.Portable.Interfaces;

namespace ZennoRel.Droid.Helpers
{
    /// <summary>
    /// Keeps the app's files in its private files folder, and pictures in "images" inside it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AndroidFileHelper : IFileHelper
    {
        private static string FilesFolder => Android.App.Application.Context.FilesDir.AbsolutePath;

        private static string ImagesFolder => Path.Combine(FilesFolder, "images");

        /// <summary>
        /// False when there was no such file.
        /// </summary>
        public Task<bool> DeleteFileAsync(string fileName)
        {
            var path = GetLocalFilePath(fileName);
            if (!File.Exists(path))
                return Task.FromResult(false);

            File.Delete(path);
            return Task.FromResult(true);
        }

        public string GetImageFilePath(string fileName)
        {
            return Path.Combine(ImagesFolder, fileName);
        }

        public string GetLocalFilePath(string fileName)
        {
            return Path.Combine(FilesFolder, fileName);
        }

        /// <summary>
        /// Replaces any picture saved under the same name.
        /// </summary>
        public async Task SaveImageAsync(byte[] bytes, string fileName)
        {
            Directory.CreateDirectory(ImagesFolder);
            using (var stream = new FileStream(GetImageFilePath(fileName), FileMode.Create, FileAccess.Write))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            }
        }
    }
}
