/*
 * Supplies the media streaming configuration as a read-only setting whose value is a newly
 * constructed MediaStreamingConfiguration with that type's own defaults.
 */
using CameraCompanion.Media.Streaming;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class MediaStreamingConfigurationSetting : ApplicationReadOnlySetting<MediaStreamingConfiguration>,
        IMediaStreamingConfigurationSetting
    {
        public MediaStreamingConfigurationSetting() : base(
            new MediaStreamingConfiguration())
        {
        }
    }
}
