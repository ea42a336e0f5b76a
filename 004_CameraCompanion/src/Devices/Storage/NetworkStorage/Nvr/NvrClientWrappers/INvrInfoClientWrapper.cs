/*
 * Declares read-only info queries on an NVR: capabilities, hardware id, firmware version and
 * serial. Capabilities and firmware can be read either from a Device or from ConnectionInfo plus
 * NetworkCredential. The serial is offered only in the connection-info form, and the hardware id
 * only for a Device.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.Firmware;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrInfoClientWrapper
	{
		Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct);
		Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
			CancellationToken ct);
		Task<string> GetHardwareIdAsync(Device device, CancellationToken ct);
		Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct);
		Task<FirmwareVersion> GetFirmwareVersionAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
		Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
	}
}
