/*
 * Extends FirmwareUpgradeDevice with network credentials, the devices directly connected to it,
 * and a callback for download progress. Each progress update passed to HandleProgress is wrapped
 * together with the model name into a FirmwareDownloadProgress and handed to the callback given at
 * construction.
 */
using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SetupWizard.InstallCameras;
using Axis.Web.Net;
using System;
using System.Collections.Generic;
using System.Net;

namespace CameraCompanion.Devices.Firmware
{
    public class WizardFirmwareUpgradeNvr : FirmwareUpgradeDevice
    {
        private readonly Action<FirmwareDownloadProgress> reportAction;

        public WizardFirmwareUpgradeNvr(DeviceModelInfo deviceModelInfo,
                                        FirmwareInfo latestFirmwareVersion,
                                        NetworkCredential credentials,
                                        IEnumerable<Device> directlyConnectedDevices,
                                        Action<FirmwareDownloadProgress> reportAction)
            : base(deviceModelInfo, latestFirmwareVersion)
        {
            // The device list and the callback must not be null, but credentials are stored
            // without a check and may be null.
            Parameter.RequiresNotNull(directlyConnectedDevices, nameof(directlyConnectedDevices));
            Parameter.RequiresNotNull(reportAction, nameof(reportAction));

            Credentials = credentials;
            this.reportAction = reportAction;
            DirectlyConnectedDevices = directlyConnectedDevices;
        }

        public IEnumerable<Device> DirectlyConnectedDevices { get; }

        public NetworkCredential Credentials { get; }

        public void HandleProgress(DownloadTaskProgress progress)
        {
            // ModelName comes from the base class, and the callback runs synchronously on the
            // thread that reported the progress.
            reportAction(new FirmwareDownloadProgress(ModelName, progress));
        }
    }
}
