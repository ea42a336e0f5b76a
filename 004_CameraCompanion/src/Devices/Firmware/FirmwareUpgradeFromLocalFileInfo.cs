/*
 * Describes an upgrade of one device from a firmware file on disk, keeping its current version
 * only for display.
 */
namespace CameraCompanion.Devices.Firmware
{
    using System;
    using Axis.Core.Contracts;
    using CameraCompanion.Devices.ProductInfo;
    using Axis.Web.FirmwareLegacy;

    public class FirmwareUpgradeFromLocalFileInfo : FirmwareUpgradeInfoBase
    {
        private readonly FirmwareVersion currentFirmwareVersion;

        public FirmwareUpgradeFromLocalFileInfo(Device device, FirmwareVersion currentFirmwareVersion, string firmwarePath, ProductType productType) : base(device, productType)
        {
            Parameter.RequiresNotNullOrWhiteSpace(firmwarePath);
            Parameter.RequiresNotNull(currentFirmwareVersion);

            this.currentFirmwareVersion = currentFirmwareVersion;
            LocalFirmwarePath = firmwarePath;
        }

        public string LocalFirmwarePath { get; }

        /// <summary>
        /// Produces "device : current -&gt; path" with invariant formatting. Equality is inherited,
        /// so two instances for the same device and product type are equal whatever their paths.
        /// </summary>
        public override string ToString() =>
            FormattableString.Invariant($"{Device} : {currentFirmwareVersion} -> {LocalFirmwarePath}");
    }
}
