using System;
using Telvonex.Firmware.FirmwareInfo;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Wrappers.Vapix.BasicDeviceInformation
{
    /// <summary>
    /// Basic device information from Vapix BasicDeviceInfo
    /// </summary>
    public interface IBasicDeviceInformation
    {
        /// <summary>
        /// Architecture.
        /// </summary>
        string Architecture { get; }

        /// <summary>
        /// HardwareId.
        /// </summary>
        HardwareId HardwareId { get; }

        /// <summary>
        /// Product variant.
        /// </summary>
        string ProductVariant { get; }

        /// <summary>
        /// Web URL.
        /// </summary>
        Uri WebUrl { get; }

        /// <summary>
        /// Product number.
        /// </summary>
        string ProductNumber { get; }

        /// <summary>
        /// Serial number.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Brand.
        /// </summary>
        string Brand { get; }

        /// <summary>
        /// SystemOnChip serial number.
        /// </summary>
        string SystemOnChipSerialNumber { get; }

        /// <summary>
        /// SystemOnChip.
        /// </summary>
        string SystemOnChip { get; }

        /// <summary>
        /// Firmware build date.
        /// </summary>
        string BuildDate { get; }

        /// <summary>
        /// Product short name.
        /// </summary>
        string ProductShortName { get; }

        /// <summary>
        /// Firmware version.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Product full name.
        /// </summary>
        string ProductFullName { get; }

        /// <summary>
        /// Product type.
        /// </summary>
        ProductType ProductType { get; }
    }
}
