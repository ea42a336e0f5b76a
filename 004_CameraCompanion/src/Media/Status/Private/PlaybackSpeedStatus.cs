/*
 * Status that renders a positive playback speed as text, such as "2x" or "1/4x", and raises
 * HasNewSpeedRatio.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Media.Status.Private
{
    internal class PlaybackSpeedStatus : CameraStatusBase
    {
        public PlaybackSpeedStatus(double playbackSpeed)
        {
            // Zero is rejected as well, since the check is strictly greater than zero.
            Parameter.Requires(playbackSpeed > 0, "Negative playback speed not allowed.");

            UpdateSpeed(playbackSpeed);
        }

        public string PlaybackSpeedText
        {
            get { return Get<string>("PlaybackSpeedText"); }
            set { Set(value, "PlaybackSpeedText"); }
        }

        public bool HasNewSpeedRatio
        {
            get { return Get<bool>("HasNewSpeedRatio"); }
            set { Set(value, "HasNewSpeedRatio"); }
        }

        /// <summary>
        /// Speeds of 1 or more print as they are. Slower speeds use the largest fraction from 1/2,
        /// 1/4, 1/8 or 1/16 that does not exceed the speed. For example, 0.3 gives 0.6 at a divisor
        /// of 2 and 1.2 at 4, so the text is "1/4x". Below 1/16 no text is set.
        /// </summary>
        private void UpdateSpeed(double playbackSpeed)
        {
            if (playbackSpeed >= 1)
            {
                PlaybackSpeedText = playbackSpeed + "x";
            }
            else
            {
                for (int divisor = 2; divisor <= 16; divisor *= 2)
                {
                    if (playbackSpeed * divisor >= 1)
                    {
                        PlaybackSpeedText = "1/" + divisor + "x";
                        break;
                    }   
                }
            }

            HasNewSpeedRatio = true;
        }
    }
}
