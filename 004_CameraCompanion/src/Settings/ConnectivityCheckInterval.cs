/*
 * Holds the device connectivity check interval as whole seconds in a read-only integer setting.
 */
using System;
using CameraCompanion.Devices.DeviceConnection.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class ConnectivityCheckInterval : ApplicationReadOnlySetting<int>, IConnectivityCheckIntervalSetting
    {
        public ConnectivityCheckInterval() : base(60)
        {
        }
        
        /// <summary>
        /// Converted on every read, so the default of 60 gives a one-minute TimeSpan.
        /// </summary>
        public TimeSpan Interval => TimeSpan.FromSeconds(Value);
    }
}
