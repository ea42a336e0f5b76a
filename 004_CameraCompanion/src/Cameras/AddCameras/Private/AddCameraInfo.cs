/*
 * Holds a read-only description of a camera being added: its address, port, identity, firmware,
 * model, capabilities and view areas. The main constructor checks the required text values and the
 * video source count before it assigns the read-only properties. The second constructor reuses the
 * main one to clone an existing instance with a different other-site flag, then calls
 * CopyConnection with the source.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Cameras.AddCameras
{
    internal partial class AddCameraInfo
    {
        public AddCameraInfo(
            string address,
            int port,
            string serialNumber,
            int videoSourceCount,
            string firmwareVersion,
            string modelName,
            bool hasPirSupport,
            bool hasLocalStorage,
            bool isMultipleViewDevice,
            IEnumerable<string> viewAreaNames,
            IEnumerable<bool> viewAreaEnabledParameters,
            ProductType productType,
            bool isAddedFromOtherSite = false)
        {
            // Address, serial number, model name and firmware version must each be non-null and
            // not only whitespace; port, the flags and productType are assigned without checks.
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            Parameter.RequiresNotNullOrWhiteSpace(modelName, nameof(modelName));
            Parameter.RequiresNotNullOrWhiteSpace(firmwareVersion, nameof(firmwareVersion));
            // At least one video source is required, so a count of 0 fails this check and 1
            // passes. The doubled braces leave a literal {0} in the message, and videoSourceCount
            // is passed as its argument.
            Parameter.Requires(videoSourceCount > 0, $"{nameof(videoSourceCount)} must be greater than 0 but was {{0}}", videoSourceCount);
            Parameter.RequiresNotNull(viewAreaNames, nameof(viewAreaNames));

            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            VideoSourceCount = videoSourceCount;
            FirmwareVersion = firmwareVersion;
            ModelName = modelName;
            HasPirSupport = hasPirSupport;
            HasLocalStorage = hasLocalStorage;
            IsMultipleViewDevice = isMultipleViewDevice;
            ViewAreaNames = viewAreaNames;
            ViewAreaEnabledParameters = viewAreaEnabledParameters;
            IsAddedFromOtherSite = isAddedFromOtherSite;
            ProductType = productType;
        }

        /// <summary>
        /// Every value except the other-site flag is taken from the source, so the source's values
        /// go through the same validation again. The view area sequences are passed by reference,
        /// so both instances share them.
        /// </summary>
        public AddCameraInfo(AddCameraInfo addCameraInfo, bool isAddedFromOtherSite)
            : this(
                  addCameraInfo.Address,
                  addCameraInfo.Port,
                  addCameraInfo.SerialNumber,
                  addCameraInfo.VideoSourceCount,
                  addCameraInfo.FirmwareVersion,
                  addCameraInfo.ModelName,
                  addCameraInfo.HasPirSupport,
                  addCameraInfo.HasLocalStorage,
                  addCameraInfo.IsMultipleViewDevice,
                  addCameraInfo.ViewAreaNames,
                  addCameraInfo.ViewAreaEnabledParameters,
                  addCameraInfo.ProductType,
                  isAddedFromOtherSite)
        {
            // This runs only after the chained constructor has validated and assigned everything,
            // so a source that fails validation never reaches it.
            CopyConnection(addCameraInfo);
        }

        public string Address { get; }
        public int Port { get; }
        public string SerialNumber { get; }
        public int VideoSourceCount { get; }
        public ProductType ProductType { get; }
        public string FirmwareVersion { get; }
        public string ModelName { get; }
        public bool HasPirSupport { get; }
        public bool HasLocalStorage { get; }
        public bool IsMultipleViewDevice { get; }
        public IEnumerable<string> ViewAreaNames { get; }
        public IEnumerable<bool> ViewAreaEnabledParameters { get; }
        public bool IsAddedFromOtherSite { get; }
    }
}
