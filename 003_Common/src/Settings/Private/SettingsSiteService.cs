using Common.Settings.Private;

namespace Common.Settings.Private
{
    /// <summary>
    /// The settings site service.
    /// </summary>
    internal class SettingsSiteService : ISettingsSiteService
    {
        /// <summary>
        /// The default site name.
        /// </summary>
        private const string DefaultSiteName = "default";

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsSiteService"/> class.
        /// </summary>
        public SettingsSiteService()
        {
            // Every instance starts on the "default" site until CurrentSiteName is assigned.
            this.CurrentSiteName = DefaultSiteName;
        }

        /// <summary>
        /// Gets or sets the current site name.
        /// </summary>
        public string CurrentSiteName { get; set; }
    }
}
