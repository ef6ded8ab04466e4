// Stand-in for MobileApps.Core.Enums (the maker's shared library).
namespace MobileApps.Core.Enums
{
	public enum OperatingSystemType
	{
		Android,
		iOS
	}

	public enum DeviceOrientations
	{
		Unknown,
		Portrait,
		Portrait_Down,
		Landscape,
		Landscape_Right
	}
}
