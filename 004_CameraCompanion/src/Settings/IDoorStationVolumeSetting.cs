using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.DoorStationVolume</c>.
    /// </summary>
    internal interface IDoorStationVolumeSetting : IReadWriteSetting<int>
    {
    }
}
