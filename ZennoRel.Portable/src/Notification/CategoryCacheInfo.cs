using ZennoRel.Portable.Data;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Notification
{
	/// <summary>
	/// Cache table that DataManagerHelper creates and clears.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class CategoryCacheInfo : BaseDataObject
	{
	}
}
