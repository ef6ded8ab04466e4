/*
 * Gets a photo from the gallery or the camera through the Media plugin. Each path first checks
 * permissions, then initializes the plugin and checks device support. If any check fails, it sends
 * an error alert and returns null, so callers must handle null. Teardown does nothing.
 */
using System.Threading.Tasks;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Localization;
using MobileApps.Core.Extensions;
using MobileApps.Core.Helpers;
using MobileApps.Core.Interfaces;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;

namespace ZennoRel.Portable.Helpers
{
    public class CrossMediaHelper : ViewModels.ViewModelBase, IMediaHelper
    {
        readonly IPermissionsHelper m_PermissionsHelper;

        public CrossMediaHelper(IPermissionsHelper permissionsHelper, ISettingsViewModel settings, IErrorHandler errorHandler) : base(settings, errorHandler)
        {
            m_PermissionsHelper = permissionsHelper;
        }

        /// <summary>
        /// Read from the plugin's shared instance on each access rather than stored.
        /// </summary>
        IMedia Media => CrossMedia.Current;

        public override void Teardown() { }

        public async Task<MediaFile> PickPhotoAsync()
        {
            // Picking from the gallery needs only the storage permission.
            var hasPermission = await m_PermissionsHelper.HasPermission(Permission.Storage, Strings.storage_permission_rationale);
            if (!hasPermission)
            {
                MessagingUtils.SendAlert(Strings.error, Strings.storage_permission_required);
                return null;
            }

            // Initialized before the support check, since some platforms set the flags there.
            await Media.Initialize();
            if (!Media.IsPickPhotoSupported)
            {
                MessagingUtils.SendAlert(Strings.error, Strings.pick_not_supported);
                return null;
            }

            // Gallery photos are scaled to medium size and compressed at quality 92.
            var mediaOptions = new PickMediaOptions
            {
                CompressionQuality = 92,
                PhotoSize = PhotoSize.Medium
            };

            return await Media.PickPhotoAsync(mediaOptions);
        }

        public async Task<MediaFile> TakePhotoAsync(long memberId)
        {
            // Taking a photo requests both the storage and camera permissions in one call.
            var hasPermissions = await m_PermissionsHelper.HasPermissions(Strings.photo_rationale, Permission.Storage, Permission.Camera);
            if (!hasPermissions)
            {
                MessagingUtils.SendAlert(Strings.error, Strings.cannot_take_photo);
                return null;
            }

            await Media.Initialize();
            // The camera must be present and taking a photo must be supported; either failing
            // gives null.
            if (!Media.IsCameraAvailable || !Media.IsTakePhotoSupported)
            {
                MessagingUtils.SendAlert(Strings.error, Strings.camera_not_available);
                return null;
            }

            // The file is named after the member id (12345 gives 12345.jpg); the photo is small,
            // compressed at quality 80, not cropped and not saved to the album.
            var mediaOptions = new StoreCameraMediaOptions
            {
                AllowCropping = false,
                CompressionQuality = 80,
                Name = $"{memberId}.jpg",
                PhotoSize = PhotoSize.Small,
                SaveToAlbum = false
            };

            return await Media.TakePhotoAsync(mediaOptions);
        }
    }
}
