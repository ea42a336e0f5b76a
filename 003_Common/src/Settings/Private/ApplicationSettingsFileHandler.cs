using Common.Settings.Private;

namespace Common.Settings.Private
{
    /// <summary>
    /// Provides operations for applications settings-files.
    /// </summary>
    internal class ApplicationSettingsFileHandler : SettingsFileHandler, IApplicationSettingsFileHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSettingsFileHandler"/> class. 
        /// </summary>
        /// <param name="directoryPath">
        /// The directory Path.
        /// </param>
        /// <param name="fileName">
        /// The file Name.
        /// </param>
        public ApplicationSettingsFileHandler(IApplicationDataPath directoryPath, IApplicationSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
