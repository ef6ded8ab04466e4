// Stand-in for Plugin.Share.Abstractions: the share interface, the message and the share options.
using System.Threading.Tasks;

namespace Plugin.Share.Abstractions
{
	public interface IShare
	{
		bool SupportsClipboard { get; }
		Task<bool> SetClipboardText(string text, string label = null);
		Task<bool> Share(ShareMessage message, ShareOptions options = null);
	}

	public class ShareMessage
	{
		public string Text { get; set; }
	}

	public class ShareOptions
	{
		/// <summary>iOS share-sheet activities to leave out; Android ignores them.</summary>
		public ShareUIActivityType[] ExcludedUIActivityTypes { get; set; }
	}

	public enum ShareUIActivityType
	{
		AssignToContact,
		CopyToPasteboard,
		Print,
		SaveToCameraRoll
	}
}
