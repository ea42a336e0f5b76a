/*
 * Cache of how to reach each device, keyed by serial number. Initialize seeds it from login
 * devices. The AddOrUpdate overloads insert or replace entries from raw fields, connection info
 * objects or login info. Readers get ConnectionInfo or DeviceConnectionInfo by serial or by
 * Device.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
	public interface IConnectionInfoCache
	{
		void Initialize(IEnumerable<LoginDevice> loginDevices);
		void AddOrUpdate(string serialNumber, string address, SecurityMode.SecurityModeInfo securityModeInfo, string ipv6Address, TunnelInfo tunnelInfo = null);
		void AddOrUpdate(DeviceConnectionInfo deviceConnection);
		void SetMissingDeviceConnection(string serialNumber);
		void AddOrUpdate(IEnumerable<DeviceConnectionInfo> deviceConnections);

		Task<ConnectionInfo> GetConnectionInfoAsync(string serialNumber);
		Task<ConnectionInfo> GetConnectionInfoAsync(Device device);
		bool HasConnectionInfo(string serialNumber);
		Task<DeviceConnectionInfo> GetDeviceConnectionInfoAsync(string serialNumber);
		Task<DeviceConnectionInfo> GetDeviceConnectionInfoAsync(Device device);
		void AddOrUpdate(LoginConnectionInfo loginConnectionInfo);
	}
}
