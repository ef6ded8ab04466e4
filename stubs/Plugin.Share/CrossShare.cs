// Stand-in for Plugin.Share's CrossShare and the Android share sheet / clipboard behind it: what the
// phone does with the shared text is printed by the device, one line.
using System;
using System.Threading.Tasks;
using Android.App;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
	public static class CrossShare
	{
		static readonly Lazy<IShare> s_Implementation = new Lazy<IShare>(() => new DeviceShare());

		public static bool IsSupported => true;

		public static IShare Current => s_Implementation.Value;
	}

	sealed class DeviceShare : IShare
	{
		public bool SupportsClipboard => true;

		public Task<bool> SetClipboardText(string text, string label = null)
		{
			DeviceHost.Print("clipboard: " + OneLine(text));
			return Task.FromResult(true);
		}

		public Task<bool> Share(ShareMessage message, ShareOptions options = null)
		{
			if (message == null) throw new ArgumentNullException(nameof(message));
			DeviceHost.Print("share: " + OneLine(message.Text));
			return Task.FromResult(true);
		}

		static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace("\n", " ");
	}
}
