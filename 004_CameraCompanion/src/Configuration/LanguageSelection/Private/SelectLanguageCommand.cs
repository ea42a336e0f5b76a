/*
 * Command that switches the application language and restarts the application. It does nothing
 * when the chosen language is already selected, when the blocking-operations check returns true,
 * or when a logged-in user declines the confirmation. Otherwise it saves the new language and
 * starts a new instance of the entry executable. It awaits a progress dialog for that start, then
 * shuts the current application down.
 */
namespace CameraCompanion.Configuration.LanguageSelection.Private
{
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using Axis.UI.Mvvm;
    using global::Common.Commands;
    using global::Common.Localization;
    using global::Common.OS;
    using Common.UI.Progress;
    using Configuration.Operations;
    using Sites;
    using LOC = Properties.Resources;

    internal class SelectLanguageCommand : AsyncCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IViewService viewService;
        private readonly ISiteSession siteSession;
        private readonly IShell shell;
        private readonly IProgressService progressService;
        private readonly IOngoingBlockingOperationsService ongoingBlockingOperationsService;

        public override string TrackName
        {
            get;

        } = "Select language command";


        public SelectLanguageCommand(
            ILanguageService languageService,
            IViewService viewService,
            ISiteSession siteSession,
            IShell shell,
            IProgressService progressService,
            IOngoingBlockingOperationsService ongoingBlockingOperationsService)
        {
            this.languageService = languageService;
            this.viewService = viewService;
            this.siteSession = siteSession;
            this.shell = shell;
            this.progressService = progressService;
            this.ongoingBlockingOperationsService = ongoingBlockingOperationsService;
        }

        /// <summary>
        /// Always enabled; the checks that can cancel the change run in ExecuteAsync.
        /// </summary>
        public override bool CanExecute(object parameter = null)
        {
            return true;
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            // A parameter of any other type throws an InvalidCastException at this cast.
            var language = (Language)parameter;
            
            if (language == this.languageService.GetSelectedLanguage())
            {
                // Ignore command if the selected language is the same as current language
                return;
            }

            // A true result stops the change before anything is saved.
            if (this.ongoingBlockingOperationsService.ShowOngoingBlockingOperationsDialog())
            {
                return;
            }

            // Confirmation is asked only while a site session is logged in; any answer other than
            // Yes cancels.
            if (this.siteSession.IsLoggedIn &&
                this.viewService.ShowMessageBox(LOC.LanguageChangeMessage, LOC.LangaugeChangeTitle, MessageBoxButton.YesNo, MessageBoxImage.Question)
                 != MessageBoxResult.Yes)
            {
                return;
            }

            // The language is saved first, and only then does the restart begin.
            this.languageService.UpdateLanguage(language);

            await this.RestartApplicationAsync();
        }

        private async Task RestartApplicationAsync()
        {
            // Starts the same entry executable with no arguments in a normal window.
            var restarting = this.shell.StartAsync(Assembly.GetEntryAssembly().Location, "", System.Diagnostics.ProcessWindowStyle.Normal);
            await this.progressService.ShowProgressDialogAsync(restarting, LOC.RestartProgressTitle, LOC.RestartProgressDescription);

            // Shutdown runs only after the awaited progress dialog call has completed.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
