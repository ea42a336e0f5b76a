/*
 * Reads a device's basic information from a VAPIX client and repackages it as an
 * IBasicDeviceInformation. Callers can pass either a companion Device, which is converted to a
 * VAPIX device first, or a VAPIX device they already hold. Both paths end in
 * InternalGetPropertiesAsync. That method fetches all the properties in one client call and copies
 * them into a BasicDeviceInformationParameters. Two values are derived rather than copied: the
 * hardware id and the product type.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Vapix;
using Axis.Vapix.BasicDeviceInformation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Private;


namespace CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private
{
    internal class BasicDeviceInformationClientWrapper : IBasicDeviceInformationClientWrapper
    {
        private readonly IBasicDeviceInformationClient basicDeviceInformationClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public BasicDeviceInformationClientWrapper(
            IBasicDeviceInformationClient basicDeviceInformationClient, 
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.basicDeviceInformationClient = basicDeviceInformationClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Use this overload when only the companion Device is at hand; it adds the conversion step
        /// that the VapixDevice overload skips.
        /// </summary>
        public async Task<IBasicDeviceInformation> GetAllPropertiesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await InternalGetPropertiesAsync(vapixDevice, ct);
        }

        /// <summary>
        /// Lets callers that already hold a VapixDevice avoid a second conversion. The argument
        /// check still runs before the shared fetch.
        /// </summary>
        public async Task<IBasicDeviceInformation> GetAllPropertiesAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixDevice);

            return await InternalGetPropertiesAsync(vapixDevice, ct);
        }

        /// <summary>
        /// Has no argument check of its own. The public overloads perform that check before they
        /// call it.
        /// </summary>
        internal async Task<IBasicDeviceInformation> InternalGetPropertiesAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            var properties = await basicDeviceInformationClient.GetAllPropertiesAsync(vapixDevice, ct);
            // The hardware id is resolved from both the product short name and the raw hardware
            // id, and the result is wrapped in a HardwareId. The product type goes through
            // ProductTypeParser.Parse. Every other value is passed positionally, in the order of
            // the constructor parameters. Many of those parameters are strings, so reordering one
            // side without the other would swap fields without any compile error.
            return new BasicDeviceInformationParameters(
                properties.Architecture,
                new HardwareId(HardwareIdResolver.GetHardwareId(properties.ProductShortName, properties.HardwareId)),
                properties.ProductVariant,
                properties.WebUrl,
                properties.ProductNumber,
                properties.SerialNumber,
                properties.Brand,
                properties.SystemOnChipSerialNumber,
                properties.SystemOnChip,
                properties.BuildDate,
                properties.ProductShortName,
                properties.FirmwareVersion,
                properties.ProductFullName,
                Devices.ProductInfo.ProductTypeParser.Parse(properties.ProductType));
        }
    }

    /// <summary>
    /// Immutable holder for fourteen device values. Each value is set once in the constructor and
    /// exposed through a get-only property.
    /// </summary>
    internal class BasicDeviceInformationParameters : IBasicDeviceInformation
    {
        public BasicDeviceInformationParameters(
            string architecture, 
            HardwareId hardwareId, 
            string productVariant, 
            System.Uri webUrl, 
            string productNumber, 
            string serialNumber, 
            string brand, 
            string systemOnChipSerialNumber, 
            string systemOnChip, 
            string buildDate, 
            string productShortName, 
            string firmwareVersion, 
            string productFullName, 
            Devices.ProductInfo.ProductType productType)
        {
            Architecture = architecture;
            HardwareId = hardwareId;
            ProductVariant = productVariant;
            WebUrl = webUrl;
            ProductNumber = productNumber;
            SerialNumber = serialNumber;
            Brand = brand;
            SystemOnChipSerialNumber = systemOnChipSerialNumber;
            SystemOnChip = systemOnChip;
            BuildDate = buildDate;
            ProductShortName = productShortName;
            FirmwareVersion = firmwareVersion;
            ProductFullName = productFullName;
            ProductType = productType;
        }

        public string Architecture { get; }
        public HardwareId HardwareId { get; }
        public string ProductVariant { get; }
        public System.Uri WebUrl { get; }
        public string ProductNumber { get; }
        public string SerialNumber { get; }
        public string Brand { get; }
        public string SystemOnChipSerialNumber { get; }
        public string SystemOnChip { get; }
        /// <summary>
        /// BuildDate and FirmwareVersion are kept as strings, and no parsing happens in this class.
        /// </summary>
        public string BuildDate { get; }
        public string ProductShortName { get; }
        public string FirmwareVersion { get; }
        public string ProductFullName { get; }
        public Devices.ProductInfo.ProductType ProductType { get; }
    }
}
