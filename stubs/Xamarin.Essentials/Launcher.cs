// Stand-in for Xamarin.Essentials.Launcher on Android: the URI is handed to the phone, which the
// device prints as "open <uri>".
using System;
using System.Threading.Tasks;
using Android.App;

namespace Xamarin.Essentials
{
	public static class Launcher
	{
		public static Task OpenAsync(Uri uri)
		{
			if (uri == null) throw new ArgumentNullException(nameof(uri));
			DeviceHost.Print("open " + uri);
			return Task.CompletedTask;
		}
	}
}
