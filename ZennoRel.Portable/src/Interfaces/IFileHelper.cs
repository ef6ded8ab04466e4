using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    /// <summary>
    /// File names are plain names; the platform decides the folder they live in.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IFileHelper
    {
        Task<bool> DeleteFileAsync(string fileName);

        string GetImageFilePath(string fileName);

        string GetLocalFilePath(string fileName);

        Task SaveImageAsync(byte[] bytes, string fileName);
    }
}
