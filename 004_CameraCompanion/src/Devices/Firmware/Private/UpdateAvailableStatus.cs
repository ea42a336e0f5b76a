/*
 * Warning-level status whose message text comes from the FirmwareUpgradeAvailable resource string.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
    using CameraCompanion.Common.UI.Controls.Messages;
    using CameraCompanion.Properties;

    internal class UpdateAvailableStatus : IFirmwareRetrievalStatus
    {
        public string Message => Resources.FirmwareUpgradeAvailable;

        public MessageType MessageType => MessageType.Warning;
    }
}
