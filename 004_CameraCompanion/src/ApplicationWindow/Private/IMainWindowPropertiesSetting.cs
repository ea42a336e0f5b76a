using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Private
{
    /// <summary>
    /// The saved state, size and position of the main window.
    /// </summary>
    internal interface IMainWindowPropertiesSetting : IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
