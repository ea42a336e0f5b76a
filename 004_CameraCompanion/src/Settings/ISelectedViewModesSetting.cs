using CameraCompanion.Media.ViewModes.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.SelectedViewModes</c>.
    /// </summary>
    internal interface ISelectedViewModesSetting : IReadWriteSetting<SerializableList<ViewModeSettingSerializable>>
    {
    }
}
