/*
 * Flattens one AddCameraInfo into an immutable snapshot for a single video source of that device.
 * It adds the source index and count, optional internet camera details, the address in the
 * originating site and a manual-add flag. Per-source values, the overview flag and the view area
 * name, are derived from the index.
 */
namespace CameraCompanion.Cameras.AddCameras.Items
{
    using Axis.Core.Contracts;
    using CameraCompanion.Cameras.AddCameras.OtherSites;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.ProductInfo;
    using System.Linq;
    using System.Net;

    internal class CameraItemParameters
    {
        /// <summary>
        /// Only addCameraInfo is checked. internetCameraInfo and localAddressInOriginalSite are
        /// stored as given and may be null, and isManuallyAdded defaults to false.
        /// </summary>
        public CameraItemParameters(AddCameraInfo addCameraInfo, uint videoSourceIndex, int videoSourceCount, InternetCameraInfo internetCameraInfo, string localAddressInOriginalSite, bool isManuallyAdded = false)
        {
            Parameter.RequiresNotNull(addCameraInfo);
            
            this.ConnectionInfo = addCameraInfo.ConnectionInfo;
            this.NetworkCredential = addCameraInfo.NetworkCredential;
            this.VideoSourceIndex = videoSourceIndex;
            this.VideoSourceCount = videoSourceCount;
            this.DeviceCapabilities = addCameraInfo.DeviceCapabilities;
            this.SerialNumber = addCameraInfo.SerialNumber;
            this.FirmwareVersion = addCameraInfo.FirmwareVersion;
            this.ModelName = addCameraInfo.ModelName;
            this.IsMultipleViewDevice = addCameraInfo.IsMultipleViewDevice;
            // Only source 0 of a fisheye camera counts as the overview. For a fisheye device,
            // index 0 gives true and index 2 gives false; a non-fisheye device gives false for
            // every index.
            this.IsOverview = addCameraInfo.IsFisheyeCamera && videoSourceIndex == 0;
            // ElementAtOrDefault yields null when the index is past the end, e.g. two view area
            // names and index 3. An index above int.MaxValue becomes negative under the default
            // unchecked cast and also yields null.
            this.ViewAreaName = addCameraInfo.ViewAreaNames.ElementAtOrDefault((int)videoSourceIndex);
            this.ProductType = addCameraInfo.ProductType;
            this.InternetCameraInfo = internetCameraInfo;
            this.LocalAddressInOriginalSite = localAddressInOriginalSite;
            this.IsManuallyAdded = isManuallyAdded;
            // Taken from addCameraInfo, not from internetCameraInfo, which carries its own
            // IsAddedFromOtherSite flag.
            this.IsAddedFromOtherSite = addCameraInfo.IsAddedFromOtherSite;
        }

        public ConnectionInfo ConnectionInfo { get; }
        
        public NetworkCredential NetworkCredential { get; }
        
        public uint VideoSourceIndex { get; }
        
        public int VideoSourceCount { get; }
        
        public DeviceCapabilities DeviceCapabilities { get; }
        
        public string SerialNumber { get; }
        
        public string FirmwareVersion { get; }
        
        public string ModelName { get; }
        
        public bool IsMultipleViewDevice { get; }
        
        public bool IsOverview { get; }
        
        public string ViewAreaName { get; }
        
        public ProductType ProductType { get; }
        
        public InternetCameraInfo InternetCameraInfo { get; }
        
        public string LocalAddressInOriginalSite { get; }
        
        public bool IsManuallyAdded { get; }

        public bool IsAddedFromOtherSite { get; }
    }
}
