/*
 * Looks up a stored device connection by serial number.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Nvr
{
	public interface INvrStoredSettingService
	{
		DeviceConnectionInfo TryGetDeviceConnectionInfo(string serial);
	}
}
