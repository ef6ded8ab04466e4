using ZennoRel.Portable.Data;
using System;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Membership
{
	/// <summary>
	/// A member's profile as Member/GetMember returns it.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class FidoBelsatorMember : BaseDataObject
	{
		/// <summary>
		/// Filled from the server reply; SQLite cannot store a nested object, so the table leaves
		/// it out.
		/// </summary>
		[SQLite.Ignore]
		public FidoMemberContactInfo ContactInfo { get; set; }
		public decimal CurrentCycleBvLeft { get; set; }
		public decimal CurrentCycleBvRight { get; set; }
		public decimal DoublePibAmountEarnedCurrentPeriod { get; set; }
		public int DoublePibLevel { get; set; }
		public string EnrollingSponsor { get; set; }
		public int EnrollersClubCountAll { get; set; }
		public int EnrollersClubCountMonth { get; set; }
		public bool HasAcceptedCurrentTerms { get; set; }
		public bool IsShadowing { get; set; }
		public DateTime JoinDate { get; set; }
		public long MemberId { get; set; }
		public string RecognitionName { get; set; }
		public string RecognitionRank { get; set; }
		public long ShadowedMemberId { get; set; }
		public decimal TotalCycles { get; set; }
		public decimal VolumeNeededForNextCycleLeft { get; set; }
		public decimal VolumeNeededForNextCycleRight { get; set; }
	}
}
