using Plugin.Share.Abstractions;

namespace ZennoRel.Portable.ViewModels
{
	public partial class NotificationsViewModel
	{
		/// <summary>
		/// Leaves out the share-sheet activities that pass the text to no one: the text is already
		/// on the clipboard (ActOnChoice copies it first), and it is no contact, print or photo.
		/// Only the iOS sheet lists such activities; Android's chooser ignores the list.
		/// </summary>
		ShareOptions ExludeShareOptions()
		{
			return new ShareOptions
			{
				ExcludedUIActivityTypes = new[]
				{
					ShareUIActivityType.CopyToPasteboard,
					ShareUIActivityType.AssignToContact,
					ShareUIActivityType.Print,
					ShareUIActivityType.SaveToCameraRoll
				}
			};
		}
	}
}
