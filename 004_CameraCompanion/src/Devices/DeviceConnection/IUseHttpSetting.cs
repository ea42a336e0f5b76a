using Common.Settings;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Setting kept by <c>Settings.UseHttpSetting</c>.
    /// </summary>
    public interface IUseHttpSetting : IReadWriteSetting<bool>
    {
    }
}
