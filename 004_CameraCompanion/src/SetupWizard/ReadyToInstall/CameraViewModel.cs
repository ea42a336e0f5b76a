/*
 * Presents one wizard camera as a row of the ready-to-install table, with its name, storage text,
 * tooltip, an optional warning and a display address. The address is filled in later: when the row
 * loads, OnLoadedAsync asks the connection-info cache by serial number and sets DisplayAddress,
 * whose setter goes through the base class's Set. The warning text and its visibility are worked
 * out on every read, from the camera's storage information and whether it is a multiple-view
 * device.
 */
using System;
using System.Globalization;
using System.Windows;

using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.Properties;

using static System.String;

namespace CameraCompanion.SetupWizard.ReadyToInstall
{
    internal class CameraViewModel : ViewModelBase
    {
        private readonly WizardCamera wizardCamera;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public CameraViewModel(WizardCamera wizardCamera, IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            // Only the camera is checked here; the cache is not used until the address is fetched.
            Parameter.RequiresNotNull(wizardCamera);

            this.wizardCamera = wizardCamera;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public string Name => wizardCamera.Name;

        public string Storage => wizardCamera.StorageInformation.StoragePresentationText;

        public string DisplayAddress
        {
            get => Get<string>();
            private set => Set(value);
        }

        public Visibility WarningVisibility
        {
            get
            {
                if (!IsNullOrEmpty(WarningMessage))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Cameras without usable storage get no warning. With usable storage, a multiple-view
        /// device always gets a message: the recording note alone, or the combined text when a
        /// format warning is due. Other devices get only the SD card warning, or nothing.
        /// </summary>
        public string WarningMessage
        {
            get
            {
                if (wizardCamera.StorageInformation is UsableStorageInformation)
                {
                    var shouldDisplaySdCardWarning = SdCardFormatWarningHelper.ShouldDisplayFormatWarning(wizardCamera.StorageInformation);

                    if (wizardCamera.IsMultipleViewDevice)
                    {
                        if (!shouldDisplaySdCardWarning)
                        {
                            return Resources.ReadyToInstall_RecordingEnabledManually;
                        }

                        return Resources.ReadyToInstall_SdCardAndRecordingWarnings;
                    }

                    if (!shouldDisplaySdCardWarning)
                    {
                        return Empty;
                    }

                    return Resources.ReadyToInstall_SdCardFormatWarning;
                }

                return Empty;
            }
        }

        public string ToolTip => Resources.ReadyToInstall_CameraToolTip.FormatUI(wizardCamera.SerialNumber, wizardCamera.ModelName);

        public override async System.Threading.Tasks.Task OnLoadedAsync()
        {
            DisplayAddress = await GetDisplayAddressAsync();
        }

        private async System.Threading.Tasks.Task<string> GetDisplayAddressAsync()
        {
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(wizardCamera.SerialNumber);
            
            // Ports 80 and 443 are left out of the address, and any other port is appended, so
            // port 8080 gives ":8080".
            var portText = deviceConnectionInfo.Port == 80 || deviceConnectionInfo.Port == 443
                               ? Empty
                               : string.Format(CultureInfo.InvariantCulture,
                                               ":{0}",
                                               deviceConnectionInfo.Port);

            // A camera that had a local address in its original site shows the remote access text
            // instead of the looked-up address.
            return IsNullOrEmpty(wizardCamera.LocalAddressInOriginalSite)
                       ? string.Format(CultureInfo.InvariantCulture,
                                       "{0}{1}",
                                       deviceConnectionInfo.Address,
                                       portText)
                       : Resources.RemoteAccessAddress;
        }
    }
}
