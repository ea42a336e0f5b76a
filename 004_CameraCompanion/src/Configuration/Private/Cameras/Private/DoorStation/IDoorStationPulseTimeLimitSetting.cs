using Common.Settings;

namespace CameraCompanion.Configuration.Private.Cameras.Private.DoorStation
{
    /// <summary>
    /// Setting kept by <c>Settings.DoorStationPulseTimeLimitSetting</c>.
    /// </summary>
    internal interface IDoorStationPulseTimeLimitSetting : IReadWriteSetting<PulseTimeLimitSerializable>
    {
    }
}
