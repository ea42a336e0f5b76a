using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.ShowFullScreenAsSequenceSetting</c>.
    /// </summary>
    internal interface IShowFullScreenAsSequenceSetting : IReadWriteSetting<bool>
    {
    }
}
