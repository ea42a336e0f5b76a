/*
 * Export record for one device in a site file. It renders address, port, serial number and name as
 * a single line whose first field names the device kind, and subclasses may override that line.
 */
using System;
using System.Globalization;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Sites.Export
{
    public class ExportDevice
    {
        public ExportDevice(string address, uint port, string serialNumber, string name, ProductType productType)
        {
            // Address, serial number and name must not be blank. Port and product type are not
            // checked here, so an unsupported type only fails once the line is built.
            Parameter.RequiresNotNullOrWhiteSpace(address, "address");
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, "serialNumber");
            Parameter.RequiresNotNullOrWhiteSpace(name, "name");
            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            Name = name;
            ProductType = productType;
        }

        public string Address { get; }
        public uint Port { get; }
        public string SerialNumber { get; }
        public string Name { get; }
        public ProductType ProductType { get; }

        public virtual string GetConfigurationString()
        {
            // Example: a PritaRo device at rec1, port 80, serial S2, named Rack gives
            // Recorder;rec1:80;S2;Rack.
            return string.Format(CultureInfo.InvariantCulture, string.Format("{0};{1}:{2};{3};{4}", 
                GetProductTypeAsString(ProductType), Address, Port, SerialNumber, Name));
        }

        private static string GetProductTypeAsString(ProductType productType)
        {
            switch (productType)
            {
                case ProductType.Camera:
                case ProductType.DoorStation:
                    return ExportSiteFileConstants.CameraLineFirstPart;

                case ProductType.PritaRo:
                    return ExportSiteFileConstants.RecorderLineFirstPart;

                // Any type other than Camera, DoorStation or PritaRo is logged and then throws.
                default:
                    Log.Error($"Invalid product type {productType}");
                    throw new ArgumentOutOfRangeException(nameof(productType));
            }
        }
    }
}
