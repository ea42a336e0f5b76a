/*
 * Builds an SD card control view model from the parameters gathered here, through the injected
 * provider. It adds the cameras matching the serial number, a display name for the disk and an
 * empty-control flag, both of which depend on the number of SD cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    internal class SdCardControlViewModelFactory : ISdCardControlViewModelFactory
    {
        private readonly ICameraService cameraService;
        private readonly Func<SDCardViewModelParameters, ISDCardControlViewModel> sdCardViewModelProvider;

        public SdCardControlViewModelFactory(ICameraService cameraService, Func<SDCardViewModelParameters, ISDCardControlViewModel> sdCardViewModelProvider)
        {
            this.cameraService = cameraService;
            this.sdCardViewModelProvider = sdCardViewModelProvider;
        }

        public ISDCardControlViewModel Create(string serialNumber, StorageConfiguration storageConfiguration, IEnumerable<Camera> associatedCameras, ICommand troubleshootingCommand, int numberOfSdCards)
        {
            // True only for exactly one card, so zero cards gives false.
            var isEmptyControl = numberOfSdCards == 1;
            // Every camera with a matching serial number is passed on, so the list may be empty or
            // hold several cameras.
            var currentCamera = cameraService.Cameras.Where(c => c.SerialNumber == serialNumber).ToList();
            var parameters = new SDCardViewModelParameters(troubleshootingCommand, storageConfiguration, currentCamera, associatedCameras, GetDiskDisplayName(storageConfiguration, numberOfSdCards), isEmptyControl);
            return sdCardViewModelProvider(parameters);
        }

        private static string GetDiskDisplayName(StorageConfiguration configuration, int numberOfSdCards)
        {
            // Zero or one card gets no name, since there is no other disk to tell it apart from.
            if (numberOfSdCards <= 1)
            {
                return string.Empty;
            }
            var sdSuffix = configuration.Disk.SDCardIdSuffix;
            // A missing suffix falls back to "1", so with two cards and an empty suffix the
            // resource is formatted with "1".
            sdSuffix = string.IsNullOrEmpty(sdSuffix) ? "1" : sdSuffix;
            return Properties.Resources.StorageDialogViewModel_DiskName.FormatUI(sdSuffix);
        }
    }
}
