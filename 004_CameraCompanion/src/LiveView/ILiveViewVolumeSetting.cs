using Common.Settings;

namespace CameraCompanion.LiveView
{
    /// <summary>
    /// Setting kept by <c>Settings.LiveViewVolume</c>.
    /// </summary>
    internal interface ILiveViewVolumeSetting : IReadWriteSetting<int>
    {
    }
}
