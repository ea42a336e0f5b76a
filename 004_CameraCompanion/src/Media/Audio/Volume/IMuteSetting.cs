using Common.Settings;

namespace CameraCompanion.Media.Audio.Volume
{
    /// <summary>
    /// The stored mute state that a volume indicator shows and toggles.
    /// </summary>
    internal interface IMuteSetting : IReadWriteSetting<bool>
    {
    }
}
