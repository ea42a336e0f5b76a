using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Info
{
    /// <summary>
    /// NVR Info Client Wrapper.
    /// </summary>
    public interface INvrInfoClientWrapper
    {
        /// <summary>
        /// Gets Nvr capabilities.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>A <see cref="NvrCapabilitiesInfo"/></returns>
        Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Gets hardware Id.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Hardware id as string.</returns>
        Task<string> GetHardwareIdAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Gets firmware version from device.
        /// </summary>
        /// <returns>A <see cref="FirmwareVersion"/></returns>
        Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Gets firmware version from device using connection infomation.
        /// </summary>
        /// <returns>A <see cref="FirmwareVersion"/></returns>
        Task<FirmwareVersion> GetFirmwareVersionAsync(
            ConnectionInfo connectionInfo, System.Net.NetworkCredential credentials, CancellationToken ct);

        /// <summary>
        /// Gets firmware version from device using its Vapix information.
        /// </summary>
        /// <returns>A <see cref="FirmwareVersion"/></returns>
        Task<FirmwareVersion> GetFirmwareVersionAsync(Axis.Vapix.VapixDevice device, CancellationToken ct);

        /// <summary>
        /// Gets serial number from device using connection infomation.
        /// </summary>
        /// <returns>Serial number as string.</returns>
        Task<string> GetSerialAsync(
            ConnectionInfo connectionInfo, System.Net.NetworkCredential credentials, CancellationToken ct);
    }
}
