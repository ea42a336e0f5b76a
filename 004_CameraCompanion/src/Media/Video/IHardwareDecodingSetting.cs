using Common.Settings;

namespace CameraCompanion.Media.Video
{
    /// <summary>
    /// Setting kept by <c>Settings.HardwareDecodingSettings</c>.
    /// </summary>
    internal interface IHardwareDecodingSetting : IReadWriteSetting<HardwareDecodingSerializable>
    {
    }
}
