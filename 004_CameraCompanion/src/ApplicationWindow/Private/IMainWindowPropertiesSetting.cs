using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.MainWindowProperties</c>.
    /// </summary>
    internal interface IMainWindowPropertiesSetting : IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
