// Stand-in for MobileApps.Core.Interfaces (the maker's shared library): the error handler and the
// device information that the app and its platform heads implement.
using System;
using MobileApps.Core.Enums;

namespace MobileApps.Core.Interfaces
{
	public interface IErrorHandler
	{
		void LogException(Exception exception);
		void LogMessage(string message);
		void Track(string eventName);
		void Track(string eventName, string key, string value);
		void TrackPage(string page, string action);
	}

	public interface IDeviceInformation
	{
		string AppVersionCode { get; }
		string AppVersionName { get; }
		string DeviceId { get; }
		double DeviceScreenHeight { get; }
		double DeviceScreenWidth { get; }
		Guid GenerateDeviceGuid { get; }
		bool IsSimulator { get; }
		bool IsTablet { get; }
		string Manufacturer { get; }
		string Model { get; }
		string OperatingSystem { get; }
		OperatingSystemType OS { get; }
		string PackageName { get; }
		DeviceOrientations GetOrientation();
	}
}
