using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen
{
    /// <summary>
    /// Setting kept by <c>Settings.SequenceItemDurationSetting</c>.
    /// </summary>
    internal interface ISequenceItemDurationSetting : IReadWriteSetting<int>
    {
    }
}
