/*
 * Immutable model of a non-camera device that can be built from several sources: an internet-site
 * record, a stored setting, a REST DTO, connection info, or explicit values. The first three copy
 * fields across and parse the device type string into ProductType. When that parse fails,
 * ProductType keeps the enum's default. The connection-info constructor takes the ports and HTTPS
 * settings from the security mode info, and the explicit-values constructor validates everything
 * it is given. With builds a renamed copy through the explicit-values constructor.
 */
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Web.Sites.Rest.NonCameraDevices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Sites.InternetSites.Models;
using CameraCompanion.Settings.Models;

namespace CameraCompanion.NonCameraDevices
{
    public class NonCameraDevice
    {
        /// <summary>
        /// Fields are copied unchanged from the record; only the record itself is checked for null.
        /// </summary>
        public NonCameraDevice(InternetNonCameraDevice serializable)
        {
            serializable.RequiresNotNull(nameof(serializable));

            SerialNumber = serializable.SerialNumber;
            Name = serializable.Name;
            Address = serializable.Address;
            HttpPort = serializable.HttpPort;
            HttpsConfiguration = serializable.HttpsConfiguration.ToHttpsConfiguration();
            // Enum.TryParse is case-sensitive here and also accepts numeric strings such as "3";
            // any other mismatch leaves ProductType at default(ProductType).
            if (System.Enum.TryParse<ProductType>(serializable.DeviceType, out ProductType productType))
            {
                ProductType = productType;
            }
        }

        /// <summary>
        /// The settings service rebuilds each device in the persisted list through this
        /// constructor.
        /// </summary>
        public NonCameraDevice(NonCameraDeviceSerializable serializable)
        {
            serializable.RequiresNotNull(nameof(serializable));

            SerialNumber = serializable.SerialNumber;
            Name = serializable.Name;
            Address = serializable.Address;
            HttpPort = serializable.HttpPort;
            HttpsConfiguration = serializable.HttpsConfiguration.ToHttpsConfiguration();
            if (System.Enum.TryParse<ProductType>(serializable.DeviceType, out ProductType productType))
            {
                ProductType = productType;
            }
        }

        public NonCameraDevice(NonCameraDeviceDto dto)
        {
            dto.RequiresNotNull(nameof(dto));

            SerialNumber = dto.SerialNumber;
            Name = dto.Name;
            Address = dto.ProductAddress;
            HttpPort = dto.HttpPort;
            // Only the HTTPS port comes from the DTO; HTTPS counts as not configured, as in the
            // HttpsConfiguration defaults.
            HttpsConfiguration = new HttpsConfiguration(dto.HttpsPort, false);
            if (System.Enum.TryParse<ProductType>(dto.DeviceType, out ProductType productType))
            {
                ProductType = productType;
            }
        }

        /// <summary>
        /// The serial number, address, HTTP port and HTTPS settings all come from the connection
        /// info; the product type is passed in rather than parsed.
        /// </summary>
        public NonCameraDevice(string name, DeviceConnectionInfo deviceConnectionInfo, ProductType productType)
        {
            name.RequiresNotNullOrWhiteSpace(nameof(name));
            deviceConnectionInfo.RequiresNotNull(nameof(deviceConnectionInfo));

            SerialNumber = deviceConnectionInfo.SerialNumber;
            Name = name;
            Address = deviceConnectionInfo.Address;
            HttpPort = deviceConnectionInfo.SecurityModeInfo.HttpPort;
            HttpsConfiguration = new HttpsConfiguration(deviceConnectionInfo.SecurityModeInfo);
            ProductType = productType;
        }

        /// <summary>
        /// This is the one constructor that checks serial number, name, address and HTTPS
        /// configuration. With goes through it, so a renamed copy must still carry non-blank
        /// values.
        /// </summary>
        public NonCameraDevice(
            string serialNumber,
            string name,
            string address,
            uint httpPort,
            ProductType productType,
            HttpsConfiguration httpsConfiguration)
        {
            serialNumber.RequiresNotNullOrWhiteSpace(nameof(serialNumber));
            name.RequiresNotNullOrWhiteSpace(nameof(name));
            address.RequiresNotNullOrWhiteSpace(nameof(address));
            httpsConfiguration.RequiresNotNull(nameof(httpsConfiguration));

            SerialNumber = serialNumber;
            Name = name;
            Address = address;
            HttpPort = httpPort;
            ProductType = productType;
            HttpsConfiguration = httpsConfiguration;
        }

        public string SerialNumber { get; }
        public string Name { get; }
        public string Address { get; }
        public uint HttpPort { get; }
        public HttpsConfiguration HttpsConfiguration { get; }
        public ProductType ProductType { get; }

        /// <summary>
        /// Every property except the name is copied unchanged into the new instance.
        /// </summary>
        public NonCameraDevice With(With<string> name = default)
        {
            return new NonCameraDevice(
                SerialNumber,
                name.Or(Name),
                Address,
                HttpPort,
                ProductType,
                HttpsConfiguration);
        }
    }
}
