using Common.Settings;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Setting kept by <c>Settings.DefaultStreamProfileLowQuality</c>.
    /// </summary>
    public interface IDefaultStreamProfileLowQualitySetting : IReadSetting<DefaultStreamProfile>
    {
    }
}
