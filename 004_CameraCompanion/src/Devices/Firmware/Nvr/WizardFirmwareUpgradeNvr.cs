/*
 * Extends FirmwareUpgradeDevice with network credentials, a list of directly connected devices and
 * a progress callback given at construction.
 */
using System.Net;
using Axis.Core.Contracts;
using CameraCompanion.Devices.ProductInfo;
using Axis.Web.FirmwareLegacy;
using Axis.Web.Net;
using System.Collections.Generic;
using System;

namespace CameraCompanion.Devices.Firmware.Nvr
{
    public class WizardFirmwareUpgradeNvr : FirmwareUpgradeDevice
    {
        private readonly Action<SetupWizard.InstallCameras.FirmwareDownloadProgress> reportAction;

        public WizardFirmwareUpgradeNvr(DeviceModelInfo deviceModelInfo, FirmwareInfo latestFirmwareVersion, NetworkCredential credentials, IEnumerable<Device> directlyConnectedDevices, 
                                        Action<SetupWizard.InstallCameras.FirmwareDownloadProgress> reportAction) : base(deviceModelInfo, latestFirmwareVersion)
        {
            // Only the device list and the callback are checked; credentials may be null.
            Parameter.RequiresNotNull(directlyConnectedDevices, nameof(directlyConnectedDevices));
            Parameter.RequiresNotNull(reportAction, nameof(reportAction));

            Credentials = credentials;
            this.reportAction = reportAction;
            DirectlyConnectedDevices = directlyConnectedDevices;
        }

        public IEnumerable<Device> DirectlyConnectedDevices { get; }

        public NetworkCredential Credentials { get; }

        /// <summary>
        /// Each progress update is wrapped with the model name from the base class and passed
        /// straight to the callback, so the receiver can tell which model it belongs to.
        /// </summary>
        public void HandleProgress(DownloadTaskProgress progress)
        {
            reportAction(new SetupWizard.InstallCameras.FirmwareDownloadProgress(ModelName, progress));
        }
    }
}
