using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices
{
    /// <summary>
    /// What a device says about itself: model, whether it has several ports or views, how many
    /// video sources, its hardware id and product type.
    /// </summary>
    public class DeviceInfo
    {
        public static readonly DeviceInfo Empty = new DeviceInfo(string.Empty, false, false, 0, string.Empty, ProductType.Unknown);

        public DeviceInfo(string modelName, bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceCount, string hardwareId, ProductType productType)
        {
            ModelName = modelName;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
            VideoSourceCount = videoSourceCount;
            HardwareId = hardwareId;
            ProductType = productType;
        }

        public string ModelName { get; }

        public bool IsMultiplePortDevice { get; }

        public bool IsMultipleViewDevice { get; }

        public int VideoSourceCount { get; }

        public string HardwareId { get; }

        public ProductType ProductType { get; }

        public override string ToString() => $"{ModelName} ({ProductType}, {VideoSourceCount} sources)";
    }
}
