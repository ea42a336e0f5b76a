/*
 * Static predicates that decide from device, camera-configuration and connection status whether a
 * command may run, each returning a bool.
 */
using CameraCompanion.Cameras.Status;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Common.UI.Commands
{
	static class CommandPredicates
	{
		public static bool DeviceIsConfigurable(DeviceStatusNotification deviceStatus) => deviceStatus.IsConfigurable;

		public static bool CameraIsConfigurable(CameraConfigurationStatusNotification status)
		{
			// A finished configuration with no error counts as configurable; when there is an
			// error, the error's own flag decides.
			return status.IsComplete && (status.Error?.IsDeviceConfigurable ?? true);
		}

		public static bool ConnectionStatusOkNoMaintenance(ConnectionStatus connectionStatus) =>
			connectionStatus != ConnectionStatus.Lost && connectionStatus != ConnectionStatus.InMaintenance;
	}
}
