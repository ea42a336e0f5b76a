/*
 * Boolean application setting for HTTPS use, constructed with true as its initial value.
 */
using CameraCompanion.Devices.DeviceConnection;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class UseHttps : ApplicationSetting<bool>, IUseHttpsSetting
    {
        public UseHttps() : base(true)
        {
        }
    }
}
