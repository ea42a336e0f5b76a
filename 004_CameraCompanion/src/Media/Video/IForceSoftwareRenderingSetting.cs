using Common.Settings;

namespace CameraCompanion.Media.Video
{
    /// <summary>
    /// Setting kept by <c>Settings.ForceSoftwareRendering</c>.
    /// </summary>
    internal interface IForceSoftwareRenderingSetting : IReadWriteSetting<bool>
    {
    }
}
