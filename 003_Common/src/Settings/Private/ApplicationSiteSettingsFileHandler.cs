using Common.Settings.Private;

namespace Common.Settings.Private
{
    /// <summary>
    /// Provides operations for files used for application site settings.
    /// </summary>
    internal class ApplicationSiteSettingsFileHandler : SettingsFileHandler, IApplicationSiteSettingsFileHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSiteSettingsFileHandler"/> class. 
        /// </summary>
        /// <param name="directoryPath">
        /// The directory Path.
        /// </param>
        /// <param name="fileName">
        /// The file Name.
        /// </param>
        public ApplicationSiteSettingsFileHandler(IApplicationDataPath directoryPath, IApplicationSiteSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
