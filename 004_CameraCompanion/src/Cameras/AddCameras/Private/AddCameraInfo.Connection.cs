using System.Collections.Generic;
using System.Net;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// The form <see cref="ParameterService"/> builds: the device as reached (connection and
    /// credentials) with its capabilities; address, port, PIR and local storage are taken from them.
    /// </summary>
    internal partial class AddCameraInfo
    {
        public AddCameraInfo(
            ConnectionInfo connectionInfo,
            NetworkCredential networkCredential,
            string serialNumber,
            int videoSourceCount,
            string firmwareVersion,
            string modelName,
            DeviceCapabilities deviceCapabilities,
            bool isMultipleViewDevice,
            bool isFisheyeCamera,
            IEnumerable<string> viewAreaNames,
            IEnumerable<bool> viewAreaEnabledParameters,
            ProductType productType,
            bool isAccessibilityRedundant)
            : this(
                  connectionInfo.Address,
                  connectionInfo.Port,
                  serialNumber,
                  videoSourceCount,
                  firmwareVersion,
                  modelName,
                  deviceCapabilities.HasPirSupport,
                  deviceCapabilities.HasLocalStorageSupport,
                  isMultipleViewDevice,
                  viewAreaNames,
                  viewAreaEnabledParameters,
                  productType)
        {
            ConnectionInfo = connectionInfo;
            NetworkCredential = networkCredential;
            DeviceCapabilities = deviceCapabilities;
            IsFisheyeCamera = isFisheyeCamera;
            IsAccessibilityRedundant = isAccessibilityRedundant;
        }

        public ConnectionInfo ConnectionInfo { get; private set; }

        public SecurityModeInfo SecurityModeInfo => ConnectionInfo?.SecurityModeInfo;

        public NetworkCredential NetworkCredential { get; private set; }

        public DeviceCapabilities DeviceCapabilities { get; private set; }

        public bool IsFisheyeCamera { get; private set; }

        public bool IsAccessibilityRedundant { get; private set; }

        private void CopyConnection(AddCameraInfo other)
        {
            ConnectionInfo = other.ConnectionInfo;
            NetworkCredential = other.NetworkCredential;
            DeviceCapabilities = other.DeviceCapabilities;
            IsFisheyeCamera = other.IsFisheyeCamera;
            IsAccessibilityRedundant = other.IsAccessibilityRedundant;
        }
    }
}
