namespace Common.FeatureToggling
{
    /// <summary>
    /// Interface for a service containing all feature toggles.
    /// </summary>
    public interface IFeatureToggleService
    {
        /// <summary>
        /// Gets a value indicating whether feedback is enabled.
        /// </summary>
        bool FeedbackEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether continuous low is enabled.
        /// </summary>
        bool ContinuousLowIsEnabled { get; }

        /// <summary>
        /// Gets a value indicating wether focus zoom is enabled.
        /// </summary>
        bool ImageSettingsFocusZoomEnabled { get; }

        /// <summary>
        /// Gets a value indicating wether we are manually counting and reporting Frame Rate to our FrameRate Monitoring in House system.
        /// This can be removed after we integrate to Milestone's internal Frame Rate reporting.
        /// </summary>
        bool FrameRateMonitoringEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the NorraRia cloud sites are enabled.
        /// </summary>
        bool NorraRiaIsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether cloud push notification topics are set up for installed devices.
        /// </summary>
        bool ConnectNotificationsEnabled { get; }
    }
}
