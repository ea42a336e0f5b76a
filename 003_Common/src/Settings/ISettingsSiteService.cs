namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Interface for a service to handle current site.
    /// </summary>
    [SingleInstance]
    public interface ISettingsSiteService
    {
        /// <summary>
        /// Gets the name of the current site.
        /// </summary>
        string CurrentSiteName { get; }
    }
}
