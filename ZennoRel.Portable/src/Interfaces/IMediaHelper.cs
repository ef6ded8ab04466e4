/*
 * Gets a photo from the gallery or the camera; CrossMediaHelper names camera photos after the
 * member id.
 */
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IMediaHelper
    {
        Task<MediaFile> PickPhotoAsync();

        Task<MediaFile> TakePhotoAsync(long memberId);
    }
}
