using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.FrameByFrameDialogSettings</c>.
    /// </summary>
    internal interface IFrameByFrameDialogSettings : IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
