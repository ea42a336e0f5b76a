/*
 * Turns a HelpId into the parameters for the help viewer and hands them to the launcher. The id's
 * HTML file name comes from HelpIdFileNames, and the page is found under a per-language help
 * folder next to the entry assembly, with the table of contents taken from a shared resources
 * folder.
 */
namespace Common.Help.Private
{
    using System;
    using System.IO;

    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.UI.Controls.HelpViewer;
    using Axis.UI.Mvvm;

    using Localization;
    using Properties;
    using Settings;

    /// <summary>
    /// Service to show the help manual.
    /// </summary>
    [SingleInstance]
    internal class HelpService : IHelpService
    {
        private const string HelpContentsFile = "contents.xml";
        private const string HelpPath = "help";
        private const string CommonResourcesPath = "_common_resources";

        private readonly ILanguageService languageService;
        private readonly IEntryAssemblyPath entryAssemblyPath;
        private readonly IHelpLauncherService helpLauncherService;

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpService"/> class.
        /// </summary>
        /// <param name="languageService">Handles language translations.</param>
        /// <param name="entryAssemblyPath">Access the help path.</param>
        /// <param name="helpLauncherService">Help launcher service.</param>
        public HelpService(ILanguageService languageService, IEntryAssemblyPath entryAssemblyPath, IHelpLauncherService helpLauncherService)
        {
            this.languageService = languageService;
            this.entryAssemblyPath = entryAssemblyPath;
            this.helpLauncherService = helpLauncherService;
        }

        /// <inheritdoc />
        public void ShowHelp(IViewModelBase owner, HelpId helpId)
        {
            string htmlFileName;

            // A missing mapping is logged and the file name falls back to "unknown", so the viewer
            // still opens, pointed at that name in the help folder.
            if (!HelpIdFileNames.HelpListFiles.TryGetValue(helpId, out htmlFileName))
            {
                // This might occur due to not adding all new help id files correctly.
                Log.Error("Unable to find the corresponding help file for " + helpId);
                htmlFileName = "unknown";
            }

            Log.Info("Help file {0} = {1}", helpId, htmlFileName);

            // With an entry path of C:\App, language code en and HelpId.LogIn, the page is
            // C:\App\en\help\login.html and the contents file is
            // C:\App\_common_resources\contents.xml, which is the same for every language.
            var helpDirectory = Path.Combine(this.entryAssemblyPath.Value, this.languageService.GetSelectedLanguageCode(), HelpPath);
            var commonResourcesDirectory = Path.Combine(this.entryAssemblyPath.Value, CommonResourcesPath);
           
            var parameters = new HelpDialogParameters(
                new Uri(Path.Combine(helpDirectory, htmlFileName)),
                helpDirectory,
                Path.Combine(commonResourcesDirectory, HelpContentsFile),
                Resources.HelpViewer_Title);

            this.helpLauncherService.ShowHelp(parameters);
        }
    }
}
