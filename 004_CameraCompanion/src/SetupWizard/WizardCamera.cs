using System;
using System.Net;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.TiltOrientations;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// A camera (one video source of a device) chosen in the setup wizard, with what the wizard
    /// knows about the device and the storage and orientation picked for it. Two wizard cameras
    /// are the same when serial number and video source index are.
    /// </summary>
    public class WizardCamera : Device, IEquatable<WizardCamera>
    {
        public WizardCamera(
            string name,
            string serialNumber,
            NetworkCredential credentials,
            uint videoSourceIndex,
            string modelName,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            int videoSourceCount,
            string firmwareVersion,
            string localAddressInOriginalSite,
            DeviceCapabilities deviceCapabilities,
            ProductType productType,
            bool isAddedFromOtherSite)
            : base(serialNumber, credentials)
        {
            Name = name;
            VideoSourceIndex = videoSourceIndex;
            ModelName = modelName;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
            VideoSourceCount = videoSourceCount;
            FirmwareVersion = firmwareVersion;
            LocalAddressInOriginalSite = localAddressInOriginalSite;
            DeviceCapabilities = deviceCapabilities;
            ProductType = productType;
            IsAddedFromOtherSite = isAddedFromOtherSite;
        }

        public string Name { get; }

        public uint VideoSourceIndex { get; }

        public string ModelName { get; }

        public bool IsMultiplePortDevice { get; }

        public bool IsMultipleViewDevice { get; }

        public int VideoSourceCount { get; }

        public string FirmwareVersion { get; }

        public string LocalAddressInOriginalSite { get; }

        public DeviceCapabilities DeviceCapabilities { get; }

        public ProductType ProductType { get; }

        public bool IsAddedFromOtherSite { get; }

        public IStorageInformation StorageInformation { get; set; } = new UnconfiguredStorageInformation();

        public TiltOrientation TiltOrientation { get; set; }

        /// <summary>
        /// A copy with other credentials; storage and orientation are carried over.
        /// </summary>
        public WizardCamera With(NetworkCredential credentials)
        {
            return new WizardCamera(Name, SerialNumber, credentials, VideoSourceIndex, ModelName, IsMultiplePortDevice, IsMultipleViewDevice,
                VideoSourceCount, FirmwareVersion, LocalAddressInOriginalSite, DeviceCapabilities, ProductType, IsAddedFromOtherSite)
            {
                StorageInformation = StorageInformation,
                TiltOrientation = TiltOrientation,
            };
        }

        public Device ToDevice() => new Device(SerialNumber, Credentials);

        public AddableCamera ToAddableCamera(NetworkCredential siteCredentials, DeviceConnectionInfo connectionInfo)
            => new AddableCamera(CameraId.NewId(), Name, connectionInfo, siteCredentials, VideoSourceIndex, LocalAddressInOriginalSite);

        public bool Equals(WizardCamera other)
            => other is not null
               && string.Equals(SerialNumber, other.SerialNumber, StringComparison.OrdinalIgnoreCase)
               && VideoSourceIndex == other.VideoSourceIndex;

        public override bool Equals(object obj) => Equals(obj as WizardCamera);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(SerialNumber ?? string.Empty) ^ (int)VideoSourceIndex;

        public override string ToString() => $"{Name} ({SerialNumber}:{VideoSourceIndex})";
    }
}
