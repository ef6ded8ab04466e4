/*
 * A device record kept in its own local table, which DataManagerHelper creates and clears.
 * Preserve(AllMembers = true) keeps every property from being stripped when the app is linked.
 */
using ZennoRel.Portable.Data;
using ZennoRel.Portable.Enums;
using System;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Device
{
	[Preserve(AllMembers = true)]
	public class DeviceRegistration : BaseDataObject
	{
		public string AppVersion { get; set; }
		public bool AreNotificationsAllowed { get; set; }
		public Guid DeviceId { get; set; }
		public long MemberId { get; set; }
		public string ModelName { get; set; }
		public OsType OS { get; set; }
		public string OSVersion { get; set; }
		public string PlatformRegistrationId { get; set; }
	}
}
