/*
 * Information-level status whose message text comes from the FirmwareUpToDate resource string.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
    using CameraCompanion.Common.UI.Controls.Messages;
    using CameraCompanion.Properties;

    internal class UpToDateStatus : IFirmwareRetrievalStatus
    {
        public string Message => Resources.FirmwareUpToDate;

        public MessageType MessageType => MessageType.Information;
    }
}
