namespace CameraCompanion.Devices.Firmware.Private
{
    /// <summary>
    /// Whether a device in the upgrade dialog can be chosen for an upgrade now.
    /// </summary>
    internal enum DeviceState
    {
        Ready,
        Busy,
        Inaccessible
    }
}
