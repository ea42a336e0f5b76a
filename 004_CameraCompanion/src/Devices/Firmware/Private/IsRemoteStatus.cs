/*
 * Warning-level status whose message text comes from the FirmwareCameraIsRemote resource string.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
    using CameraCompanion.Common.UI.Controls.Messages;
    using CameraCompanion.Properties;

    internal class IsRemoteStatus : IFirmwareRetrievalStatus
    {
        public string Message => Resources.FirmwareCameraIsRemote;

        public MessageType MessageType => MessageType.Warning;
    }
}
