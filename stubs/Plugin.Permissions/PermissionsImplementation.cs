// Stand-in for Plugin.Permissions' Android PermissionsImplementation: the activity hands it the answers
// of Android's permission dialog. The stand-in's requests (CrossPermissions) are answered by the
// device at once, so no request is ever left waiting here: a result that arrives matches nothing
// pending and is dropped, as the plug-in drops a result for a request it did not make.
using Android.Content.PM;

namespace Plugin.Permissions
{
	public class PermissionsImplementation
	{
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}
	}
}
