using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.RemoteAudioTransmitDigestTimeout</c>.
    /// </summary>
    internal interface IRemoteAudioTransmitDigestTimeout : IReadWriteSetting<int>
    {
    }
}
