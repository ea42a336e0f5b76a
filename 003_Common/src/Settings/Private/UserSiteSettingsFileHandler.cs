using Common.Settings.Private;

namespace Common.Settings.Private
{
    /// <summary>
    /// Provides operations for files used for user site settings.
    /// </summary>
    internal class UserSiteSettingsFileHandler : SettingsFileHandler, IUserSiteSettingsFileHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserSiteSettingsFileHandler"/> class. 
        /// </summary>
        /// <param name="directoryPath">
        /// The directory Path.
        /// </param>
        /// <param name="fileName">
        /// The file Name.
        /// </param>
        public UserSiteSettingsFileHandler(ICurrentUserApplicationDataPath directoryPath, IUserSiteSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
