/*
 * Extends the base live stream parameters for a video source. It adds an overview flag for fisheye
 * cameras and, for devices that are not tunneled, an event subscription built from the video
 * source index. Unless a rate is given, the stream is requested at a fixed frame rate, which
 * overrides the profile's own rate.
 */
using System.Collections.Generic;
using System.Globalization;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Streaming
{
    public class MotionDetectionLiveMediaConfiguration : LiveMediaConfigurationBase
    {
        private readonly bool isFisheyeCamera;
        private readonly uint videoSourceIndex;

        /// <summary>
        /// Without an explicit rate, the base is given 12 frames per second, so the profile's frame
        /// rate is not used.
        /// </summary>
        public MotionDetectionLiveMediaConfiguration(StreamProfile streamProfile, bool isFisheyeCamera, uint videoSourceIndex)
            : base(streamProfile, frameRate: 12)
        {
            this.videoSourceIndex = videoSourceIndex;
            this.isFisheyeCamera = isFisheyeCamera;
        }

        public MotionDetectionLiveMediaConfiguration(StreamProfile streamProfile, bool isFisheyeCamera, uint videoSourceIndex, int frameRate)
            : base(streamProfile, frameRate: frameRate)
        {
            this.videoSourceIndex = videoSourceIndex;
            this.isFisheyeCamera = isFisheyeCamera;
        }

        public override IDictionary<string, string> GetUrlStreamParameters(bool isTunnelDevice)
        {
            var urlStreamParameters = base.GetUrlStreamParameters(isTunnelDevice);

            if (isFisheyeCamera)
            {
                urlStreamParameters.Add("overview", "1");
            }

            // Tunnel devices get no event parameters; their base parameters are already reduced to
            // the profile name and audio flag.
            if (!isTunnelDevice)
            {
                foreach (var eventData in GetEventDataParameters())
                {
                    // Add throws on a duplicate key; the base class never adds the event or
                    // eventtopic keys.
                    urlStreamParameters.Add(eventData);
                }
            }

            return urlStreamParameters;
        }

        private IEnumerable<KeyValuePair<string, string>> GetEventDataParameters()
        {
            yield return new KeyValuePair<string, string>("event", "on");
            // The topic uses a one-based source number: videoSourceIndex 0 yields vmd3_video_1 in
            // the first topic.
            var eventTopicsString = string.Format(CultureInfo.InvariantCulture, "onvif:RuleEngine/axis:VMD3/vmd3_video_{0}//.|onvif:RuleEngine/axis:VMD3/xinternal_1//.", videoSourceIndex + 1);
            yield return new KeyValuePair<string, string>("eventtopic", eventTopicsString);
        }
    }
}
