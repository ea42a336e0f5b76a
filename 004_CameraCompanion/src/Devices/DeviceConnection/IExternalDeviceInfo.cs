namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Another device through which a device is reached (a tunnel or a recorder that provides its
    /// recorded video).
    /// </summary>
    public interface IExternalDeviceInfo
    {
        string SerialNumber { get; }
    }
}
