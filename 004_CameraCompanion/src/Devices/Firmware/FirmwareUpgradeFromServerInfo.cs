/*
 * Describes an upgrade of one device to a firmware release given by FirmwareInfo, keeping the
 * current version only for ToString.
 */
namespace CameraCompanion.Devices.Firmware
{
    using System;
    using Axis.Core.Contracts;
    using CameraCompanion.Devices.ProductInfo;
    using Axis.Web.FirmwareLegacy;

    public class FirmwareUpgradeFromServerInfo : FirmwareUpgradeInfoBase
    {
        private readonly FirmwareVersion currentFirmwareVersion;

        public FirmwareUpgradeFromServerInfo(Device device, FirmwareVersion currentFirmwareVersion, FirmwareInfo firmwareInfo, ProductType productType) : base(device, productType)
        {
            Parameter.RequiresNotNull(firmwareInfo);
            Parameter.RequiresNotNull(currentFirmwareVersion);

            this.currentFirmwareVersion = currentFirmwareVersion;

            FirmwareInfo = firmwareInfo;
        }

        public FirmwareInfo FirmwareInfo { get; }

        /// <summary>
        /// Shows the target as FirmwareInfo.Version. As with the local-file variant, the target
        /// plays no part in equality.
        /// </summary>
        public override string ToString() =>
            FormattableString.Invariant($"{Device}: {currentFirmwareVersion} -> {FirmwareInfo.Version}");
    }
}
