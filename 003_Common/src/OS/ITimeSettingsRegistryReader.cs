namespace Common.OS
{
    /// <summary>
    /// Provides access to time settings information in software registry.
    /// </summary>
    public interface ITimeSettingsRegistryReader
    {
        /// <summary>
        /// Returns whether automatic dst has been enabled by the user or not.
        /// </summary>
        /// <returns>Boolean indicating whether the option is enabled or not.</returns>
        bool IsAutomaticallyAdjustClockForDstEnabled();
    }
}
