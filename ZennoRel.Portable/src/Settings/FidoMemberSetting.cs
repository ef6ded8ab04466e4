using ZennoRel.Portable.Data;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Settings
{
	/// <summary>
	/// One option of a notification category; the selected option of each category is the
	/// member's setting.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class FidoMemberSetting : BaseDataObject
	{
		public string CategoryDescription { get; set; }
		public int CategoryId { get; set; }
		public bool CategoryIsActive { get; set; }
		public bool IsSelected { get; set; }
		public string OptionDescription { get; set; }
		public bool OptionIsActive { get; set; }
	}
}
