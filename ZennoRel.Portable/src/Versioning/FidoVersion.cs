using ZennoRel.Portable.Enums;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Versioning
{
	/// <summary>
	/// An app version the server knows for one operating system. VersionNumber "999.99" on a
	/// breaking entry means the app is retired.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class FidoVersion
	{
		public bool IsBreaking { get; set; }
		public OsType OperatingSystem { get; set; }
		public string Url { get; set; }
		public string VersionNumber { get; set; }
	}
}
