/*
 * A live-view configuration that adds nothing of its own; all its URL parameters come from
 * LiveViewMediaConfigurationBase.
 */
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Streaming
{
    public class LiveMediaConfiguration : LiveViewMediaConfigurationBase
    {
        public LiveMediaConfiguration(StreamProfile streamProfile, bool audioDisabled = false)
            : base(streamProfile, audioDisabled)
        {
        }
    }
}
