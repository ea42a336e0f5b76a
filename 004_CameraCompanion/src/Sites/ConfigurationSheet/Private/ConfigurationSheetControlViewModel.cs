/*
 * Drives the save action of the configuration sheet view. The command's can-execute check requires
 * at least one camera. When run, it asks for a PDF path, then collects data and writes the sheet
 * under a cancellable progress dialog, and opens the file when the dialog reports success. If any
 * collected camera has a non-Ok status or a failed storage database, the user must confirm before
 * the sheet is written. The listed exception types are logged rather than rethrown. The chosen
 * folder is kept in a static field so later saves start there.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Axis.Core.Logging;
using Axis.UI.Mvvm;

using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Properties;
using CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf;
using Common.OS;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ConfigurationSheetControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Builds the default file name and is also passed to the helper, so it can spot a name
        /// that shrank to just ".pdf" after cleanup.
        /// </summary>
        private const string FilenameTemplate = "{0}.pdf";
        private static readonly string DefaultSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private readonly IConfigurationSheetService configurationSheetService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        private readonly ISiteService siteService;
        private readonly ICameraService cameraService;
        private readonly IShell shell;
        /// <summary>
        /// Static, so the last folder is shared by every instance for the life of the process; it
        /// stays null until a save dialog is first confirmed.
        /// </summary>
        private static string lastSaveDirectory;

        public ConfigurationSheetControlViewModel(IConfigurationSheetService configurationSheetService, IProgressService progressService, IViewService viewService, ISiteService siteService, ICameraService cameraService, IShell shell)
        {
            this.configurationSheetService = configurationSheetService;
            this.progressService = progressService;
            this.viewService = viewService;
            this.siteService = siteService;
            this.cameraService = cameraService;
            this.shell = shell;
            SaveCommandAsync = new RelayCommandAsync(SaveConfigurationSheetAsync, CanCreateConfigurationDocument);
        }

        #region Properties

        public ICommand SaveCommandAsync { get; }
        #endregion

        #region helpers
        private async Task SaveConfigurationSheetAsync()
        {
            Log.Info("Control Event - Started saving a configuration sheet for the site");

            SaveFileDialogSettings fileSettings = GetSaveFileDialogSettings();

            // Compared with true so that a false or null dialog result skips saving entirely.
            var result = viewService.ShowSaveFileDialog(this, fileSettings);

            if (result == true)
            {
                var filePath = fileSettings.FileName;

                try
                {
                    // Cancel is wired as the dialog's cancel action. The token reaches only data
                    // collection, not the later sheet creation.
                    var cancellationTokenSource = new CancellationTokenSource();

                    // GenerateConfigurationSheetAsync starts before the dialog appears, because
                    // its task is passed as an argument. isOk => isOk treats its bool result as
                    // the success value, and ConfigureAwait(true) returns to the UI context for
                    // the shell call.
                    var saveSheetCompleted = await progressService.ShowProgressDialogAsync(
                        GenerateConfigurationSheetAsync(filePath, cancellationTokenSource.Token),
                        Resources.ConfigSheet_Title,
                        Resources.ConfigSheet_ProgressText,
                        Resources.ConfigSheet_UnableToSave,
                        isOk => isOk,
                        cancelAction: cancellationTokenSource.Cancel)
                        .ConfigureAwait(true);

                    // A false result covers the case where the user declined to continue past
                    // cameras with errors, so no file is opened.
                    if (saveSheetCompleted)
                    {
                        Log.Info("Finished saving configuration sheet: {0}", filePath);

                        await shell.StartAsync(filePath).ConfigureAwait(true);
                    }
                }
                catch (OperationCanceledException)
                {
                    Log.Info("Canceled configuration sheet creation.");
                }
                catch (PdfException ex)
                {
                    Log.Info("Failed to generate pdf: {0}", ex);
                }
                catch (FileNotFoundException ex)
                {
                    Log.Error("Could not find file when saving configuration sheet: {0}", ex);
                }
                catch (FormatException ex)
                {
                    Log.Error("Invalid format when saving configuration sheet: {0}", ex);
                }
                catch (ArgumentException ex)
                {
                    Log.Error("Error when saving configuration sheet: {0}", ex);
                }
                catch (IOException ex)
                {
                    Log.Info("IOException when saving configuration sheet: {0}", ex);
                }

                // Runs after success or any caught exception, so the folder is remembered whenever
                // the user confirmed the dialog.
                lastSaveDirectory = Path.GetDirectoryName(fileSettings.FileName);
            }
        }

        private bool CanCreateConfigurationDocument()
        {
            // True while at least one camera is known; backs the command's can-execute check.
            return cameraService.Cameras.Any();
        }

        private SaveFileDialogSettings GetSaveFileDialogSettings()
        {
            // For a site named "North/Gate", the template gives "North/Gate.pdf" and the helper
            // strips '/' to give "NorthGate.pdf".
            var defaultFileName =
                ConfigurationSheetControlViewModelHelper.RemoveInvalidCharacters(
                    string.Format(CultureInfo.InvariantCulture, FilenameTemplate, siteService.CurrentSite.Name), FilenameTemplate);

            return new SaveFileDialogSettings
            {
                InitialDirectory = lastSaveDirectory ?? DefaultSaveDirectory,
                FileName = defaultFileName,
                Filter = Resources.ConfigurationSheetControlViewModel_PDFDocument
            };
        }

        private async Task<bool> GenerateConfigurationSheetAsync(string filePath, CancellationToken ct)
        {
            Log.Debug("Performance - Started getting configuration sheet data.");

            var sw = Stopwatch.StartNew();

            var configurationSheetData = await configurationSheetService.GetConfigurationDataAsync(ct);

            sw.Stop();
            Log.Debug("Performance - Finished fetching config sheet data after {0} seconds.", sw.Elapsed.TotalSeconds);

            var camerasWithError = configurationSheetData.CameraConfigurations.Count(HasError);
            // Short-circuits so the prompt appears only when at least one camera has an error;
            // answering No returns false and nothing is written.
            if (camerasWithError == 0 || ContinueIfError(camerasWithError))
            {
                await configurationSheetService.CreateConfigurationSheetAsync(filePath, configurationSheetData);
                return true;
            }

            return false;
        }

        private bool ContinueIfError(int camerasWithError)
        {
            // One camera uses the singular text; otherwise the count is formatted into the plural
            // resource.
            var message = camerasWithError == 1
                ? Resources.ConfigSheet_CameraHasErrorWarning
                : string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_CamerasHaveErrorWarning, camerasWithError);

            return viewService.ShowMessageBox(this, message, Resources.ConfigSheet_Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes;
        }

        private static bool HasError(CameraConfigurationData configurationData)
        {
            // Missing storage data or storage counts as a healthy database, so only an explicit
            // IsDatabaseOk of false marks the camera as failed.
            var isDatabaseOk = configurationData.CameraStorageData?.Storage?.IsDatabaseOk ?? true;

            return configurationData.Status != Configuration.ConfigurationTasks.ConfigurationStatus.Ok || !isDatabaseOk;
        }

        #endregion
    }
}
