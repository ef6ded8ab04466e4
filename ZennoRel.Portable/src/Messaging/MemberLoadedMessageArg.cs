/*
 * Pairs a MemberDisplayViewModel with an IsDownline flag for message passing.
 */
using ZennoRel.Portable.ViewModels;

namespace ZennoRel.Portable.Messaging
{
	public class MemberLoadedMessageArg
	{
		public bool IsDownline { get; set; }

		public MemberDisplayViewModel Model { get; set; }
	}
}
