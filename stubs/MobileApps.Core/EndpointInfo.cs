// Stand-in for MobileApps.Core.DataObjects.EndpointInfo (the maker's shared library): the addresses
// of one server environment.
namespace MobileApps.Core.DataObjects
{
	public class EndpointInfo
	{
		/// <summary>The API's base address, ending in "/".</summary>
		public string CurrentBaseUrl { get; set; }
		public string CurrentEnvironment { get; set; }
		public string CurrentIdentityServerUrl { get; set; }
	}
}
