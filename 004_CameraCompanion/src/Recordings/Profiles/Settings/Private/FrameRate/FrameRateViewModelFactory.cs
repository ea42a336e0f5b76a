/*
 * Builds frame-rate view models for the high and low stream profiles. Each parameter object gets
 * the caller's current rate and the matching default rate from IDefaultStreamProfileService, and
 * is then handed to the injected provider delegate. The two create methods differ only in which
 * default they use and in the unlimited-frame-rate flag.
 */
using CameraCompanion.Media.StreamProfiles;
using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal class FrameRateViewModelFactory : IFrameRateViewModelFactory
    {
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly Func<FrameRateViewModelParameters, IFrameRateViewModel> frameRateViewModelProvider;
        public FrameRateViewModelFactory(IDefaultStreamProfileService defaultStreamProfileService,
            Func<FrameRateViewModelParameters, IFrameRateViewModel> frameRateViewModelProvider)
        {
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.frameRateViewModelProvider = frameRateViewModelProvider;
        }

        public IFrameRateViewModel CreateHighFrameRateViewModel(int currentFrameRate, bool isSultanDevice)
        {
            // Unlimited frame rate is offered for the high profile unless isSultanDevice is true;
            // the low profile never offers it.
            return frameRateViewModelProvider(
                new FrameRateViewModelParameters(currentFrameRate, GetDefaultHighFrameRate(), !isSultanDevice));
        }

        public IFrameRateViewModel CreateLowFrameRateViewModel(int currentFrameRate)
        {
            return frameRateViewModelProvider(
                new FrameRateViewModelParameters(currentFrameRate, GetDefaultLowFrameRate(), false));
        }

        /// <summary>
        /// The default is read from the service on every call rather than stored when the factory
        /// is built.
        /// </summary>
        private int GetDefaultHighFrameRate()
        {
            return defaultStreamProfileService.DefaultHighStreamProfileFrameRate;
        }        
        private int GetDefaultLowFrameRate()
        {
            return defaultStreamProfileService.DefaultLowStreamProfileFrameRate;
        }
    }
}
