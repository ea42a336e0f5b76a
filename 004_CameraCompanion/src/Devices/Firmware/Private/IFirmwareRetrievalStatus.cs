namespace CameraCompanion.Devices.Firmware.Private
{
    using CameraCompanion.Common.UI.Controls.Messages;

    /// <summary>
    /// The message the firmware dialog shows about the latest firmware lookup, and how it is styled.
    /// </summary>
    internal interface IFirmwareRetrievalStatus
    {
        string Message { get; }

        MessageType MessageType { get; }
    }
}
