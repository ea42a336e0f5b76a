/*
 * Lets the user pick a firmware .bin file and validates it behind a progress dialog. A valid file
 * is handed to the firmware dialog service to show its content, and an invalid one produces an
 * error message box. The last chosen path is remembered across instances and used as the starting
 * location of the next file dialog.
 */
using System.Threading.Tasks;
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class SelectFileLinkViewModel : ViewModelBase
    {
        private const string FileFilter = "Firmware files (*.bin)|*.bin";

        /// <summary>
        /// Static, so every instance shares it. It is null until a file is first chosen, and it
        /// stores the full file path, which is then passed as InitialDirectory.
        /// </summary>
        private static string lastChosenFirmwareFilePath;

        private readonly IViewService viewService;
        private readonly IFirmwareDialogService firmwareDialogService;
        private readonly Private.Validation.IFirmwareValidator firmwareValidator;
        private readonly IProgressService progressService;

        public SelectFileLinkViewModel(IViewService viewService, IFirmwareDialogService firmwareDialogService, Private.Validation.IFirmwareValidator firmwareValidator, IProgressService progressService)
        {
            this.viewService = viewService;
            this.firmwareDialogService = firmwareDialogService;
            this.firmwareValidator = firmwareValidator;
            this.progressService = progressService;
            // The command runs SelectFileAsync, so binding it to the link starts the whole
            // pick-and-validate flow.
            this.SelectFileCommandAsync = new RelayCommandAsync(this.SelectFileAsync);
        }

        public IAsyncCommand SelectFileCommandAsync { get; }

        public async Task SelectFileAsync()
        {
            OpenFileDialogSettings openFileDialogSettings = new OpenFileDialogSettings
            {
                Filter = FileFilter,
                InitialDirectory = lastChosenFirmwareFilePath
            };

            bool? result = this.viewService.ShowOpenFileDialog(this, openFileDialogSettings);

            // A null or false result means the dialog was cancelled, and nothing else happens.
            if (result == true)
            {
                // The path is stored before validation, so an invalid file is still remembered as
                // the next starting location.
                lastChosenFirmwareFilePath = openFileDialogSettings.FileName;
                Private.Validation.IFirmwareValidationResult validationResult = await this.ValidateFirmwareFileAsync(lastChosenFirmwareFilePath);

                if (validationResult.IsValid)
                {
                    this.firmwareDialogService.ShowFirmwareFileContent(openFileDialogSettings.FileName);
                }
                else
                {
                    this.ShowInvalidFirmwareFileMessageBox(validationResult.GetMessage());
                }
            }
        }

        private Task<Private.Validation.IFirmwareValidationResult> ValidateFirmwareFileAsync(string? firmwareFilePath)
        {
            Task<Private.Validation.IFirmwareValidationResult> validationTask = this.firmwareValidator.ValidateFirmwareFileAsync(firmwareFilePath, System.Threading.CancellationToken.None);

            // The progress dialog stays up while validation runs and yields the validation task's
            // result.
            return this.progressService.ShowProgressDialogAsync(validationTask, Resources.FirmwareValidationTitle, Resources.FirmwareValidationProgressText);
        }

        private void ShowInvalidFirmwareFileMessageBox(string? message)
        {
            // A single OK button with an error icon. The message comes from the validation result.
            this.viewService.ShowMessageBox(message, Resources.InvalidFirmwareFileTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
