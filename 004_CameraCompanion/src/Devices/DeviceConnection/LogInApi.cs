namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Which device API a log-in is checked through: the parameter API of cameras or the firmware
    /// API of recorders.
    /// </summary>
    public enum LogInApi
    {
        CameraParametersCgi,
        NvrFirmwareApi,
    }
}
