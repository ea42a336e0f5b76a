/*
 * Exposes the fixed values of the static Features class through the injectable
 * IFeatureToggleService interface, one property per toggle, with no state of its own.
 */
namespace Common.FeatureToggling.Private
{
    internal class FeatureToggleService : IFeatureToggleService
    {
        public bool FeedbackEnabled => Features.Feedback;

        public bool ContinuousLowIsEnabled => Features.ContinuousLow;

        public bool ImageSettingsFocusZoomEnabled => Features.ImageSettingsFocusZoom;

        public bool FrameRateMonitoringEnabled => Features.FrameRateMonitoring;

        public bool NorraRiaIsEnabled => Features.NorraRia;

        public bool ConnectNotificationsEnabled => Features.ConnectNotifications;
    }
}
