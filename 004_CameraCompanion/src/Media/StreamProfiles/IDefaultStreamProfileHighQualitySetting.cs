using Common.Settings;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Setting kept by <c>Settings.DefaultStreamProfileHighQuality</c>.
    /// </summary>
    public interface IDefaultStreamProfileHighQualitySetting : IReadSetting<DefaultStreamProfile>
    {
    }
}
