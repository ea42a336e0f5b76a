/*
 * Reads NVR identity and capabilities. Capabilities and firmware version come in two forms: one
 * for a known Device, and one taking ConnectionInfo with explicit credentials. The hardware id is
 * read only through a Device, and the serial only through connection info.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr.Info;
using Axis.Web.Firmware;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrInfoService
	{
		Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct);
		Task<string> GetHardwareIdAsync(Device device, CancellationToken ct);
		Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct);
		Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
		Task<FirmwareVersion> GetFirmwareVersionAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
		Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
	}
}
