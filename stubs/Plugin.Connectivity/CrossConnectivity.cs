// Stand-in for the Plugin.Connectivity package (CrossConnectivity). Connectivity comes from the
// device program through Android.App.DeviceHost (IsConnected, ConnectivityChanged).
using System;
using Android.App;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
	public static class CrossConnectivity
	{
		static readonly Lazy<IConnectivity> s_Implementation = new Lazy<IConnectivity>(() => new ConnectivityImplementation());

		public static IConnectivity Current => s_Implementation.Value;
	}

	class ConnectivityImplementation : IConnectivity
	{
		public ConnectivityImplementation()
		{
			DeviceHost.ConnectivityChanged += connected =>
				ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
		}

		public bool IsConnected => DeviceHost.IsConnected;

		public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
	}
}

namespace Plugin.Connectivity.Abstractions
{
	/// <summary>
	/// Only IsConnected and ConnectivityChanged exist here; the real IConnectivity also reports
	/// connection types, bandwidths and reachability.
	/// </summary>
	public interface IConnectivity
	{
		bool IsConnected { get; }

		event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
	}

	public class ConnectivityChangedEventArgs : EventArgs
	{
		public bool IsConnected { get; set; }
	}
}
