using Common.Settings;

namespace CameraCompanion.Media.Audio.Volume
{
    /// <summary>
    /// The stored volume, from 0 to 100, that a volume indicator shows and changes.
    /// </summary>
    internal interface IVolumeSetting : IReadWriteSetting<int>
    {
    }
}
