using Common.Settings;

namespace CameraCompanion.Configuration
{
    /// <summary>
    /// Setting kept by <c>Settings.AutoSelectCameras</c>.
    /// </summary>
    internal interface IAutoSelectCameras : IReadWriteSetting<bool>
    {
    }
}
