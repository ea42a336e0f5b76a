using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.DoorStationWindowLocationSettings</c>.
    /// </summary>
    internal interface IDoorStationWindowLocationSettings : IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
