/*
 * Builds the URL stream parameters for a live stream at a caller-chosen resolution and frame rate.
 * It starts from the base class's parameters and then turns off the clock, date, text and overlay
 * image options.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Media.Streaming
{
    public class CustomLiveMediaConfiguration : LiveMediaConfigurationBase
    {
        public CustomLiveMediaConfiguration(StreamProfile streamProfile, Resolution resolution, int frameRate)
            : base(streamProfile, videoResolution: resolution, frameRate: frameRate)
        {
            // Without this check, a null resolution would silently fall back to the stream
            // profile's resolution in the base constructor.
            Parameter.RequiresNotNull(resolution);
        }

        public override IDictionary<string, string> GetUrlStreamParameters(bool isTunnelDevice)
        {
            // The collection initializer calls Add, so none of these four keys may already be in
            // the base result; the base class never adds them.
            return new Dictionary<string, string>(base.GetUrlStreamParameters(isTunnelDevice))
            {
                { "clock", "0" },
                { "date", "0" },
                { "text", "0" },
                { "overlayimage", "0" }
            };
        }
    }
}
