/*
 * Immutable inputs for a frame-rate view model: the starting rate, a default rate, and whether
 * unlimited frame rate may be offered.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal class FrameRateViewModelParameters
    {
        public FrameRateViewModelParameters(int initialFrameRate, int defaultFrameRate,
            bool isSupportingUnlimitedFrameRate)
        {
            InitialFrameRate = initialFrameRate;
            DefaultFrameRate = defaultFrameRate;
            IsSupportingUnlimitedFrameRate = isSupportingUnlimitedFrameRate;
        }

        public int InitialFrameRate { get; }
        public int DefaultFrameRate { get; }
        /// <summary>
        /// The factory sets this to true only for high-profile models when isSultanDevice is false.
        /// </summary>
        public bool IsSupportingUnlimitedFrameRate { get; }
    }
}
