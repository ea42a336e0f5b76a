namespace Common.FeatureToggling
{
    /// <summary>
    /// Compile-time toggles. FeatureTogglesDescriptionBuilder picks up every public static bool
    /// property declared here.
    /// </summary>
    public static class Features
    {
        public static bool Feedback => false;
        public static bool ContinuousLow => false;
        public static bool ImageSettingsFocusZoom => false;
        public static bool NorraRia => false;
        public static bool ConnectNotifications => false;
        public static bool CaptureMode => false;

        /// <summary>
        /// Fake FPS because milestone does not support image frequency
        /// </summary>
        public static bool FrameRateMonitoring => false;
    }
}
