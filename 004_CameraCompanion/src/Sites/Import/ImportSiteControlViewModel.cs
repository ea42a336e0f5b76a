/*
 * Lets the user pick a site file, decide whether a site with the same name should be replaced, and
 * run the import behind a progress dialog. ImportSiteCommand first passes through the site-limit
 * service, which calls ImportSiteAsync. That method shows the open-file dialog, derives a site
 * name from the chosen file, and asks about replacement only when the name is already taken. It
 * then hands the import task to the progress service. The result leads to one of three outcomes:
 * the success callback, an offer to download the product, or an error box.
 */
namespace CameraCompanion.Sites.Import
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using ApplicationWindow.Menu.ProductUpdates;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Sites.InternetSites;
    using Common.UI.Progress;
    using Environment = System.Environment;
    using Properties;

    internal class ImportSiteControlViewModel : ViewModelBase, IImportSiteControlViewModel
    {
        private const string SiteFileExtension = ".accs";

        private static readonly string DefaultImportDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        private readonly IViewService viewService;
        private readonly IImportSiteService importSiteService;
        private readonly ISiteNameHelper siteNameHelper;
        private readonly Action importSuccessfulAction;
        private readonly OpenFileDialogSettings settings;
        private readonly global::Common.OS.IShell shell;
        private readonly IProductUpdateAddress productUpdateAddress;
        private readonly IProgressService progressService;

        /// <summary>
        /// Static, so the last folder used is shared by every instance for the life of the process;
        /// until a file has been picked it is null and the Documents folder is used.
        /// </summary>
        private static string lastImportDirectory;

        public ImportSiteControlViewModel(IViewService viewService, IImportSiteService importSiteService, ISiteNameHelper siteNameHelper, Action importSuccessfulAction, Func<bool> canImportSite, global::Common.OS.IShell shell, IProductUpdateAddress productUpdateAddress, IProgressService progressService, ISiteLimitService siteLimitService)
        {
            this.viewService = viewService;
            this.importSiteService = importSiteService;
            this.importSuccessfulAction = importSuccessfulAction;
            this.siteNameHelper = siteNameHelper;
            this.shell = shell;
            this.productUpdateAddress = productUpdateAddress;
            this.progressService = progressService;
            // The canImportSite delegate decides whether the command is enabled; even when it is,
            // the site-limit service decides whether ImportSiteAsync runs at all.
            this.ImportSiteCommand = new RelayCommandAsync(() => siteLimitService.InvokeIfSiteLimitNotReachedAsync(this.ImportSiteAsync, this), canImportSite);

            this.settings = new OpenFileDialogSettings
            {
                DefaultExt = SiteFileExtension,
                Filter = Resources.Import_SiteFilter,
                Title = Resources.Import_SiteFileTitle,
                MultipleSelect = false
            };
        }

        public ICommand ImportSiteCommand { get; private set; }

        private async Task ImportSiteAsync()
        {
            Log.Info("ControlEvent - Import site.");

            this.settings.InitialDirectory = lastImportDirectory ?? DefaultImportDirectory;
            var userPickedFile = this.viewService.ShowOpenFileDialog(this, this.settings);
            // Comparing with true treats cancel, or any other non-true dialog result, as no
            // import.
            if (userPickedFile == true)
            {
                lastImportDirectory = Path.GetDirectoryName(this.settings.FileName);
                // Stays false when the name is free, and also when the user declines replacement;
                // the service then adds a separate site under a suggested name.
                var replaceIfExisting = false;
                var siteName = this.siteNameHelper.GetSiteNameFromFileName(this.settings.FileName);
                if (this.importSiteService.IsSiteNameUsedByAnySite(siteName))
                {
                    replaceIfExisting = this.ConfirmReplaceSite();
                }

                // The import task is already started by the call in the argument list, and the
                // progress dialog is shown while it is awaited.
                var importResult = await this.progressService.ShowProgressDialogAsync(
                    this,
                    this.ImportSiteAsync(replaceIfExisting, siteName),
                    Resources.Import_SiteFileTitle,
                    Resources.Import_ImportingSite);

                this.HandleImportSite(importResult);
                // Cleared so the next dialog opens without a preselected file; the folder is kept
                // in lastImportDirectory instead.
                this.settings.FileName = string.Empty;
            }
        }

        private Task<ImportResult> ImportSiteAsync(bool replaceIfExisting, string siteName)
        {
            return this.importSiteService.ImportSiteAsync(this.settings.FileName, replaceIfExisting, siteName);
        }

        private bool ConfirmReplaceSite()
        {
            var result = this.viewService.ShowMessageBox(
                this,
                Resources.LogInControlViewModel_DuplicateImportName,
                Resources.LogInControlViewModel_DuplicateImportName_Title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Only Yes means replace; No or closing the box keeps the existing site untouched.
            if (result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        private void HandleImportSite(ImportResult importResult)
        {
            // Any result other than these two, such as ImportFailed, ends in the generic failure
            // message.
            if (importResult == ImportResult.Successful)
            {
                this.importSuccessfulAction.Invoke();
            }
            else if (importResult == ImportResult.UnreadableFileVersion)
            {
                this.ShowWrongVersionMessage();
            }
            else
            {
                this.ShowImportFailedMessage();
            }
        }

        private void ShowWrongVersionMessage()
        {
            var result = this.viewService.ShowMessageBox(
                this,
                Regex.Unescape(Resources.ImportSiteControlViewModel_WrongVersionMessage),
                Resources.ImportSiteControlViewModel_WrongVersionTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                // Yes opens the product download address through the shell; the returned task is
                // not awaited, so the handler returns at once.
                this.shell.StartAsync(this.productUpdateAddress.DownloadProductAddress).FailOnFaulted();
            }
        }

        private void ShowImportFailedMessage()
        {
            this.viewService.ShowMessageBox(this, Resources.LogInControlViewModel_ImportFailed, Resources.LogInControlViewModel_ImportFailed_Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
