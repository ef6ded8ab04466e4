/*
 * Crops the image at a file path and returns the result as bytes.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface ICropImage
    {
        Task<byte[]> CropImageFromOriginalToBytes(string filePath);
    }
}
