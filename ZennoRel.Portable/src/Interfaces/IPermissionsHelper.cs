/*
 * Declares asynchronous permission checks that return true or false for one permission, for
 * several permissions sharing one message, or for the app's critical set.
 */
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve( AllMembers = true )]
    public interface IPermissionsHelper
    {
        Task<bool> HasCriticalPermissions();
        Task<bool> HasPermission( Permission permission, string permissionMessage );
        Task<bool> HasPermissions( string permissionMessage, params Permission[] permissions );
    }
}
