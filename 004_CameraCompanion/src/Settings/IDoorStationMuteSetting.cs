using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.DoorStationMute</c>.
    /// </summary>
    internal interface IDoorStationMuteSetting : IReadWriteSetting<bool>
    {
    }
}
