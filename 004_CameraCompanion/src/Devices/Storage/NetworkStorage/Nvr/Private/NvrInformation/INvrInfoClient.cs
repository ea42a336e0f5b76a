/*
 * Contract for reading NVR identity data: firmware version, serial number and hardware ID. The
 * firmware version can come from a Device or from a raw address and port with credentials, and the
 * serial number comes from ConnectionInfo with credentials.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.Firmware;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    internal interface INvrInfoClient
    {
        Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct);

        Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);

        Task<string> GetHardwareIdAsync(Device device, CancellationToken ct);

        Task<FirmwareVersion> GetFirmwareVersionAsync(string address, int port, NetworkCredential credentials, CancellationToken ct);
    }
}
