using Common.Settings.Private;

namespace Common.Settings.Private
{
    /// <summary>
    /// Class for user settings file operations
    /// </summary>
    internal class UserSettingsFileHandler : SettingsFileHandler, IUserSettingsFileHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettingsFileHandler"/> class. 
        /// </summary>
        /// <param name="directoryPath">
        /// The directory Path.
        /// </param>
        /// <param name="fileName">
        /// The file Name.
        /// </param>
        public UserSettingsFileHandler(ICurrentUserApplicationDataPath directoryPath, IUserSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
