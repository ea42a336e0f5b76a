/*
 * Immutable record of a site device's serial number, name and product type. The serial must
 * contain non-whitespace text, while the name only needs to be non-null and may be empty.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices
{
    public class SiteDeviceInfo
    {
        public SiteDeviceInfo(string serialNumber, string name, ProductInfo.ProductType productType)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            Parameter.RequiresNotNull(name, nameof(name));

            SerialNumber = serialNumber;
            Name = name;
            ProductType = productType;
        }

        public string SerialNumber { get; }

        public string Name { get; }

        public ProductInfo.ProductType ProductType { get; }
    }
}
