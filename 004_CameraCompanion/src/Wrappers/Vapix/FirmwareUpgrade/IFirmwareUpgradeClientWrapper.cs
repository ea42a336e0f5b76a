using Axis.Vapix.Common.Net;
using CameraCompanion.Devices;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.FirmwareUpgrade
{
    /// <summary>
    /// FirmwareUpgrade HTTP client wrapper.
    /// </summary>
    public interface IFirmwareUpgradeClientWrapper
    {
        /// <summary>
        /// Starts firmware upgrade.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="firmware">Firmware image as <see cref="Stream"/>.</param>
        /// <param name="uploadProgressAction">Upload progress callback, can be null.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="timeout">Optional timeout, override the default value set on the client.</param>
        /// <returns>True if upgrade started successfully.</returns>
        Task<bool> StartFirmwareUpgradeAsync(Device device, Stream firmware, Action<UploadProgress> uploadProgressAction, 
            CancellationToken ct, TimeSpan? timeout = null);

        /// <summary>
        /// Starts firmware upgrade. This overload has no upload callback function.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="firmware">Firmware image as <see cref="Stream"/>.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="timeout">Optional timeout, override the default value set on the client.</param>
        /// <returns>True if upgrade started successfully.</returns>
        Task<bool> StartFirmwareUpgradeAsync(Device device, Stream firmware,
            CancellationToken ct, TimeSpan? timeout = null);
    }
}
