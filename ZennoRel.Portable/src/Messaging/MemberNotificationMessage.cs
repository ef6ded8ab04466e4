/*
 * A notification message row, one of the types whose tables DataManagerHelper creates and clears.
 * It extends BaseDataObject, and Preserve(AllMembers = true) keeps all its properties through
 * linking.
 */
using ZennoRel.Portable.Data;
using System;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Messaging
{
	[Preserve(AllMembers = true)]
	public class MemberNotificationMessage : BaseDataObject
	{
		public int CategoryId { get; set; }
		public bool IsDeleted { get; set; }
		public long MemberNotificationMessageId { get; set; }
		public int NotificationMessageId { get; set; }
		public long RecipientMemberId { get; set; }
		public long ReferencedMemberId { get; set; }
		public string ReferencedMemberName { get; set; }
		public string Text { get; set; }
		public string TokenizedText { get; set; }
		public string TokenString { get; set; }
		public DateTime UpdatedDate { get; set; }
	}
}
