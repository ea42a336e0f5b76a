/*
 * Holds the default time server host name as a read-only string setting, exposed through
 * INtpServerSetting and marked with the SingleInstance attribute.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.TimeSettings;
using Common.Settings;

namespace CameraCompanion.Settings
{
    [SingleInstance]
    internal class NtpServer : ApplicationReadOnlySetting<string>, INtpServerSetting
    {
        public NtpServer() : base("ntp.vendor.example")
        {
        }
    }
}
