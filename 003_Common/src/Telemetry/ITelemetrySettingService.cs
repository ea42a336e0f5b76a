namespace Common.Telemetry
{
    /// <summary>
    /// Interface for a service that handles enabling/disabling telemetry
    /// </summary>
    public interface ITelemetrySettingService
    {
        /// <summary>
        /// Gets a value indicating whether the telemetry is enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Enables the usage of telemetry.
        /// </summary>
        void Enable();

        /// <summary>
        /// Disables the usage of telemetry.
        /// </summary>
        void Disable();
    }
}
