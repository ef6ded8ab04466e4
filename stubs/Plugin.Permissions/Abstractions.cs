// Stand-in for Plugin.Permissions.Abstractions: the permissions the app asks for and their states.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
	public enum Permission
	{
		Camera,
		Storage
	}

	public enum PermissionStatus
	{
		Denied,
		Granted,
		Unknown
	}

	public interface IPermissions
	{
		Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
		Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
		Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
	}
}
