/*
 * A readable integer setting that also provides an Interval as a TimeSpan.
 */
using System;
using Common.Settings;

namespace CameraCompanion.Devices.DeviceConnection.Private.Monitoring
{
    internal interface IConnectivityCheckIntervalSetting : IReadSetting<int>
    {
        TimeSpan Interval { get; }
    }
}
