using System;
using System.Net;
using Axis.Web.Net;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.TiltOrientations;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// A camera the wizard installs: the wizard camera's data with the credentials used during
    /// install, and where to report firmware download progress.
    /// </summary>
    public class InstallCamera
    {
        private readonly Action<FirmwareDownloadProgress> handleProgress;

        public InstallCamera(WizardCamera camera, Action<FirmwareDownloadProgress> handleProgress)
            : this(camera.Name, camera.Credentials, camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, camera.VideoSourceCount,
                camera.SerialNumber, camera.StorageInformation, camera.TiltOrientation, camera.ModelName, camera.FirmwareVersion, camera.DeviceCapabilities, camera.ProductType)
        {
            this.handleProgress = handleProgress;
        }

        public InstallCamera(
            string name,
            NetworkCredential credentials,
            uint videoSourceIndex,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            int videoSourceCount,
            string serialNumber,
            IStorageInformation storageInformation,
            TiltOrientation tiltOrientation,
            string modelName,
            string firmwareVersion,
            DeviceCapabilities deviceCapabilities,
            ProductType productType)
        {
            Name = name;
            Credentials = credentials;
            VideoSourceIndex = videoSourceIndex;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
            VideoSourceCount = videoSourceCount;
            SerialNumber = serialNumber;
            StorageInformation = storageInformation;
            TiltOrientation = tiltOrientation;
            ModelName = modelName;
            FirmwareVersion = firmwareVersion;
            DeviceCapabilities = deviceCapabilities;
            ProductType = productType;
        }

        public string Name { get; }

        public NetworkCredential Credentials { get; }

        public uint VideoSourceIndex { get; }

        public bool IsMultiplePortDevice { get; }

        public bool IsMultipleViewDevice { get; }

        public int VideoSourceCount { get; }

        public string SerialNumber { get; }

        public IStorageInformation StorageInformation { get; set; }

        public TiltOrientation TiltOrientation { get; }

        public string ModelName { get; }

        public string FirmwareVersion { get; }

        public DeviceCapabilities DeviceCapabilities { get; }

        public ProductType ProductType { get; }

        /// <summary>
        /// True when the chosen storage is an SD card that the install formats (the card the wizard warns about).
        /// </summary>
        public bool ShouldFormatSdCard => Devices.Storage.SDCard.SdCardFormatWarningHelper.ShouldDisplayFormatWarning(StorageInformation);

        /// <summary>
        /// Tags a download progress report with this camera's model; cameras built without a
        /// progress handler drop it.
        /// </summary>
        public void HandleProgress(DownloadTaskProgress progress)
        {
            handleProgress?.Invoke(new FirmwareDownloadProgress(ModelName, progress));
        }

        // The install steps call this without importing CameraCompanion.Cameras, where the conversion lives.
        public Devices.Device ToDevice() => global::CameraCompanion.Cameras.CameraConversionExtensions.ToDevice(this);

        public override string ToString() => $"{Name} ({SerialNumber}:{VideoSourceIndex})";
    }
}
