/*
 * Queries a recorder for its capabilities, hardware id, firmware version and serial number. Most
 * members work from a Device. The firmware overload with a connection and the serial lookup
 * instead take the HTTP endpoint and a NetworkCredential directly.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Nvr.System
{
    public interface INvrSystemService
    {
        Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct);

        Task<HardwareId> GetHardwareIdAsync(Device device, CancellationToken ct);

        Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Takes the connection and credentials explicitly instead of a Device.
        /// </summary>
        Task<FirmwareVersion> GetFirmwareVersionAsync(ConnectionInfo httpConnectionInfo, NetworkCredential credentials, CancellationToken ct);

        Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
    }
}
