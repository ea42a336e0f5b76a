namespace Common.Localization.Private
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    /// <summary>
    /// Used to access localization for the entry assembly.
    /// </summary>
    internal class LocalizationService : ILocalizationService
    {
        private const string DefaultLanguageCode = "en";

        private readonly Settings.IEntryAssemblyPath entryAssemblyPath;
        private readonly IDirectoryHelper directoryHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizationService"/> class.
        /// </summary>
        /// <param name="directoryHelper">Instance of <see cref="IDirectoryHelper"/>.</param>
        /// <param name="entryAssemblyPath">Instance of <see cref="Settings.IEntryAssemblyPath"/>.</param>
        public LocalizationService(IDirectoryHelper directoryHelper, Settings.IEntryAssemblyPath entryAssemblyPath)
        {
            Parameter.RequiresNotNull(directoryHelper, "directoryHelper");
            Parameter.RequiresNotNull(entryAssemblyPath, "entryAssemblyPath");

            this.directoryHelper = directoryHelper;
            this.entryAssemblyPath = entryAssemblyPath;
        }

        /// <summary>
        /// Gets the current language code of the entry assembly.
        /// </summary>
        /// <returns>Current language code.</returns>
        /// <remarks>
        /// Will return the first directory name corresponding to a
        /// culture name, which may not be sufficient if more than one
        /// language is present.
        /// </remarks>
        public string GetCurrentLanguageCode()
        {
            // Only directory names under the application's path are examined; ToList materialises
            // the enumeration once so it is not walked twice.
            var languageDirectories = this.directoryHelper.EnumerateDirectories(this.entryAssemblyPath.Value).ToList();

            // With no subdirectories the loop is skipped and the English default is returned.
            if (languageDirectories.Any())
            {
                foreach (var directoryName in languageDirectories)
                {
                    try
                    {
                        // The first folder whose name parses as a culture wins, so the result
                        // depends on enumeration order; Name gives the normalised form, for
                        // example "fr-fr" becomes "fr-FR".
                        return new CultureInfo(directoryName).Name;
                    }
                    catch (ArgumentException)
                    {
                        // Folders that are not culture names are logged and skipped so a stray
                        // directory does not stop the search.
                        Log.Warn("Invalid folder name: {0}", directoryName);
                    }
                }
            }

            return DefaultLanguageCode;
        }
    }
}
