using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.AudioTransmitDigestTimeout</c>.
    /// </summary>
    internal interface IAudioTransmitDigestTimeout : IReadWriteSetting<int>
    {
    }
}
