namespace Common.Telemetry
{
    /// <summary>
    /// Interface for a service that provides information relating to the system.
    /// </summary>
    public interface ISystemInformationService
    {
        /// <summary>
        /// Gets the operating system name.
        /// </summary>
        /// <returns>A string.</returns>
        string GetOperatingSystem();

        /// <summary>
        /// Gets information about the computer's system type.
        /// </summary>
        /// <returns>A string.</returns>
        string GetSystemType();

        /// <summary>
        /// Gets the operating system language.
        /// </summary>
        /// <returns>A string.</returns>
        string GetOperatingSystemLanguage();

        /// <summary>
        /// Gets the installed cpus.
        /// </summary>
        /// <returns>A string.</returns>
        string GetCpu();

        /// <summary>
        /// Gets the amount installed ram in GB.
        /// </summary>
        /// <returns>An int.</returns>
        int GetRamSizeGB();

        /// <summary>
        /// Gets the installed gpu.
        /// </summary>
        /// <returns>A string.</returns>
        string GetGpu();

        /// <summary>
        /// Gets the currently installed gpu driver version.
        /// </summary>
        /// <returns>A string.</returns>
        string GetGpuDriverVersion();

        /// <summary>
        /// Gets number of screens.
        /// </summary>
        /// <returns>A int.</returns>
        int GetNumberOfScreens();

        /// <summary>
        /// Gets the highest resolution.
        /// </summary>
        /// <returns>A string.</returns>
        string GetHighestResolution();
    }
}
