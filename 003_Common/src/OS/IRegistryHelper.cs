namespace Common.OS
{
    /// <summary>
    /// Class to assist with handling information on the current operating system.
    /// </summary>
    public interface IRegistryHelper
    {
        /// <summary>
        /// Checks whether the operating system's Automatically adjust clock for Daylight Saving Time feature is enabled.
        /// </summary>
        /// <returns>True if the option is enabled, false otherwise.</returns>
        bool IsAutomaticallyAdjustClockForDstEnabled();
    }
}
