using Common.Settings;

namespace CameraCompanion.LiveView.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraSelectionControlHeightLiveView</c>.
    /// </summary>
    internal interface ICameraSelectionControlHeightLiveViewSetting : IReadWriteSetting<double>
    {
    }
}
