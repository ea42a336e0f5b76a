/*
 * Starts a firmware upgrade on a companion Device. It converts the device to a VAPIX device and
 * hands the firmware stream to a VAPIX firmware upgrade client. There are two overloads, one with
 * an upload progress callback and one without. Both check the device and the stream, and both
 * return the client's boolean result unchanged.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Common.Net;
using Axis.Vapix.FirmwareUpgrade;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.FirmwareUpgrade.Private
{
    internal class FirmwareUpgradeClientWrapper : IFirmwareUpgradeClientWrapper
    {
        private readonly IFirmwareUpgradeClient firmwareUpgradeClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public FirmwareUpgradeClientWrapper(
            IFirmwareUpgradeClient firmwareUpgradeClient,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.firmwareUpgradeClient = firmwareUpgradeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// The progress callback is not null-checked here and goes to the client as given. The
        /// timeout defaults to null and is forwarded as it is.
        /// </summary>
        public async Task<bool> StartFirmwareUpgradeAsync(
            Device device,
            Stream firmware,
            Action<UploadProgress> uploadProgressAction,
            CancellationToken ct,
            TimeSpan? timeout = null)
        {
            Parameter.RequiresNotNull(device);
            // The stream is not read, repositioned or disposed here. The client receives it
            // exactly as the caller passed it.
            Parameter.RequiresNotNull(firmware);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await firmwareUpgradeClient.StartFirmwareUpgradeAsync(
                vapixDevice, firmware, uploadProgressAction, ct, timeout);
        }

        /// <summary>
        /// Same path as the overload above, but it calls the client overload that takes no progress
        /// callback.
        /// </summary>
        public async Task<bool> StartFirmwareUpgradeAsync(
            Device device,
            Stream firmware,
            CancellationToken ct,
            TimeSpan? timeout = null)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(firmware);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await firmwareUpgradeClient.StartFirmwareUpgradeAsync(
                vapixDevice, firmware, ct, timeout);
        }
    }
}
