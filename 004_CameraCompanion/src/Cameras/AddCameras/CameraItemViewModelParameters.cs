/*
 * Gathers, once at construction, the values needed to build one camera item. Most are read from an
 * AddCameraInfo and the rest come from the arguments. A device with several video sources can be
 * described by several of these objects, told apart by VideoSourceIndex. The index decides whether
 * the item is the fisheye overview and which view area name it carries. Every property is
 * get-only, so nothing in this class changes the values after the constructor runs.
 */
using System.Linq;
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras
{
    internal class CameraItemViewModelParameters
    {
        public CameraItemViewModelParameters(
            AddCameraInfo addCameraInfo,
            uint videoSourceIndex,
            int videoSourceCount,
            InternetCameraInfo internetCameraInfo,
            string localAddressInOriginalSite,
            bool isManuallyAdded = false)
        {
            addCameraInfo.RequiresNotNull(nameof(addCameraInfo));

            Address = addCameraInfo.Address;

            SecurityModeInfo = addCameraInfo.SecurityModeInfo;
            NetworkCredential = addCameraInfo.NetworkCredential;

            VideoSourceIndex = videoSourceIndex;
            // Nothing here checks that the index is below the count; they are stored as given.
            VideoSourceCount = videoSourceCount;

            HasPirSupport = addCameraInfo.HasPirSupport;

            SerialNumber = addCameraInfo.SerialNumber;
            FirmwareVersion = addCameraInfo.FirmwareVersion;
            ModelName = addCameraInfo.ModelName;
            IsMultipleViewDevice = addCameraInfo.IsMultipleViewDevice;
            // Only the first source of a fisheye camera counts as the overview. For example, index
            // 0 on a fisheye camera gives true and index 1 gives false, and every index on a
            // camera that is not fisheye gives false.
            IsOverview = addCameraInfo.IsFisheyeCamera && (videoSourceIndex == 0);
            // ElementAtOrDefault gives null instead of throwing when the index is past the end of
            // the names, for example index 2 when there are two names.
            ViewAreaName = addCameraInfo.ViewAreaNames.ElementAtOrDefault((int)videoSourceIndex);
            ProductType = addCameraInfo.ProductType;
            // Unlike addCameraInfo, these two arguments are stored without a null check, so either
            // may be null.
            InternetCameraInfo = internetCameraInfo;
            LocalAddressInOriginalSite = localAddressInOriginalSite;
            IsManuallyAdded = isManuallyAdded;
            // This flag comes from addCameraInfo, while IsManuallyAdded comes from the argument.
            IsAddedFromOtherSite = addCameraInfo.IsAddedFromOtherSite;
        }

        public string Address { get; }

        public SecurityModeInfo SecurityModeInfo { get; }

        public System.Net.NetworkCredential NetworkCredential { get; }

        public uint VideoSourceIndex { get; }

        public int VideoSourceCount { get; }

        public bool HasPirSupport { get; }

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
