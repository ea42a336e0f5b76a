namespace CameraCompanion.Devices.Firmware.Private
{
    using Axis.Web.FirmwareLegacy;

    /// <summary>
    /// Result of one upgrade check: the status to show and, when the server was asked, the latest
    /// firmware it knows for the model (may be null).
    /// </summary>
    internal class FirmwareUpgradeCheckResult
    {
        public FirmwareUpgradeCheckResult(IFirmwareRetrievalStatus firmwareRetrievalStatus)
            : this(null, firmwareRetrievalStatus)
        {
        }

        public FirmwareUpgradeCheckResult(FirmwareInfo firmwareInfo, IFirmwareRetrievalStatus firmwareRetrievalStatus)
        {
            FirmwareInfo = firmwareInfo;
            FirmwareRetrievalStatus = firmwareRetrievalStatus;
        }

        public FirmwareInfo FirmwareInfo { get; }

        public IFirmwareRetrievalStatus FirmwareRetrievalStatus { get; }
    }
}
