/*
 * Holds a member's email address, phone numbers and opt-out flag, with no logic.
 */
using ZennoRel.Portable.Data;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Membership
{
	[Preserve(AllMembers = true)]
	public class FidoMemberContactInfo : BaseDataObject
	{
		public string EmailAddress { get; set; }
		public bool IsMemberOptOut { get; set; }
		public string MobilePhone { get; set; }
		public string PrimaryPhone { get; set; }
	}
}
