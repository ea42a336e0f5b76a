/*
 * View model for the firmware upgrade dialog of one camera. On load it reads the current firmware
 * version and model name, then asks the upgrade checker for newer firmware and stores the returned
 * retrieval status, which most of the read-only properties are derived from. The user may pick a
 * local .bin file, which is validated behind a progress dialog before it is accepted. OK asks for
 * confirmation and then starts installing either the local file or the latest firmware, and
 * returns without waiting for the install to finish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Async;
using Axis.UI.Mvvm;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Controls.Messages;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Firmware.Private.Validation;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Devices.Firmware.Private
{
    class FirmwareDialogViewModel : HelpEnabledDialogViewModelBase, IFirmwareDialogViewModel
    {
        private readonly CameraId cameraId;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IFirmwareUpgradeChecker firmwareUpgradeChecker;
        private readonly IFirmwareInstaller firmwareInstaller;
        private readonly IViewService viewService;
        private readonly IFirmwareVersionCache firmwareVersionCache;
        private readonly IFirmwareValidator firmwareValidator;
        private readonly IProgressService progressService;
        private readonly ICameraService cameraService;
        /// <summary>
        /// Created in OnLoadedAsync and cancelled and disposed in OnUnloaded. It covers only the
        /// upgrade check, because validation and installation use CancellationToken.None.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// EmptyStatus means loading. The field is reset to it at each load and replaced by the
        /// checker's status afterwards, and the concrete status type drives IsLoading,
        /// IsUpgradeAvailable, ShowLocalFileLink and HasMultipleUpgradeOptions.
        /// </summary>
        private IFirmwareRetrievalStatus firmwareRetrievalStatus = new EmptyStatus();
        /// <summary>
        /// Null until the upgrade check returns, so LatestFirmwareVersion reads null through the
        /// null-conditional access until then.
        /// </summary>
        private FirmwareInfo latestFirmwareInfo;

        /// <summary>
        /// Static, so the last picked path is shared by every instance of this dialog for the
        /// process lifetime and becomes the next open dialog's initial directory. It is stored even
        /// when validation later rejects the file.
        /// </summary>
        private static string lastChosenFirmwareFilePath;

        public FirmwareDialogViewModel(CameraId cameraId,
            IHelpService helpService,
            IDeviceInfoCache deviceInfoCache,
            IFirmwareUpgradeChecker firmwareUpgradeChecker,
            IFirmwareInstaller firmwareInstaller,
            IViewService viewService,
            IFirmwareVersionCache firmwareVersionCache,
            IFirmwareValidator firmwareValidator,
            IProgressService progressService,
            ICameraService cameraService)
        : base(HelpId.FirmwareUpgrade, helpService)
        {
            this.cameraId = cameraId;
            this.deviceInfoCache = deviceInfoCache;
            this.firmwareUpgradeChecker = firmwareUpgradeChecker;
            this.firmwareInstaller = firmwareInstaller;
            this.viewService = viewService;
            this.firmwareVersionCache = firmwareVersionCache;
            this.firmwareValidator = firmwareValidator;
            this.progressService = progressService;
            this.cameraService = cameraService;
            SelectLocalFileCommand = new RelayCommandAsync(SelectLocalFileAsync);
        }

        public string ModelName
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public FirmwareVersion CurrentFirmwareVersion
        {
            get { return Get<FirmwareVersion>(); }
            private set { Set(value); }
        }

        /// <summary>
        /// These computed properties have no setters and raise no change notification themselves,
        /// so code that changes the status or the local path calls NotifyAllPropertiesChanged
        /// afterwards.
        /// </summary>
        public bool IsLoading { get { return firmwareRetrievalStatus is EmptyStatus; } }
        public string StatusMessage { get { return firmwareRetrievalStatus.Message; } }
        public MessageType StatusMessageType { get { return firmwareRetrievalStatus.MessageType; } }

        public bool IsUpgradeAvailable { get { return firmwareRetrievalStatus is UpdateAvailableStatus; } }
        /// <summary>
        /// For example, when the status is not UpdateAvailableStatus, upgrading is still possible
        /// once a valid local file has been accepted.
        /// </summary>
        public bool CanUpgrade { get { return IsUpgradeAvailable || HasLocalFirmwareFileBeenChosen; } }

        public FirmwareVersion LatestFirmwareVersion { get { return latestFirmwareInfo?.Version; } }
        public System.Windows.Input.ICommand SelectLocalFileCommand { get; }

        public string LocalFirmwareFilePath
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public bool HasLocalFirmwareFileBeenChosen { get { return LocalFirmwareFilePath != null; } }
        /// <summary>
        /// The link is hidden for remote cameras (IsRemoteStatus) and once a local file has been
        /// chosen.
        /// </summary>
        public bool ShowLocalFileLink { get { return !(firmwareRetrievalStatus is IsRemoteStatus) && !HasLocalFirmwareFileBeenChosen; } }

        public bool UpgradeFromLocalFile
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// True only when an online update and an accepted local file both exist, meaning the user
        /// has two sources to choose between.
        /// </summary>
        public bool HasMultipleUpgradeOptions { get { return firmwareRetrievalStatus is UpdateAvailableStatus && HasLocalFirmwareFileBeenChosen; } }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            // The status is reset and all properties are notified before any awaiting, so the view
            // shows the loading state while the version, model and upgrade check are fetched.
            firmwareRetrievalStatus = new EmptyStatus();
            NotifyAllPropertiesChanged();
            string serialNumber = cameraService.GetCamera(cameraId).SerialNumber;
            CurrentFirmwareVersion = await firmwareVersionCache.GetFirmwareVersionAsync(serialNumber);
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(serialNumber);
            ModelName = deviceInfo.ModelName;
            cts = new CancellationTokenSource();
            var firmwareUpgradeCheck = await firmwareUpgradeChecker.CheckForFirmwareUpgradeAsync(cameraId,
                CurrentFirmwareVersion, 
                ModelName,
                cts.Token);
            firmwareRetrievalStatus = firmwareUpgradeCheck.FirmwareRetrievalStatus;
            latestFirmwareInfo = firmwareUpgradeCheck.FirmwareInfo;
            NotifyAllPropertiesChanged();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Null-conditional, because unloading can happen before the load reached the point
            // where the token source is created.
            cts?.Cancel();
            cts?.Dispose();
        }

        protected override bool OnOk()
        {
            // The && short-circuits, so installation starts only after the user answers Yes;
            // answering No makes OnOk return false.
            return ShowUpgradeConfirmationDialog() && InstallFirmware();
        }

        private bool InstallFirmware()
        {
            // The file-selection path sets this to true when a valid file is accepted; the
            // property is publicly settable, so the view can switch it back to the online
            // firmware.
            if (UpgradeFromLocalFile)
            {
                InstallLocalFirmware();
                return true;
            }
            InstallLatestFirmware();
            return true;
        }

        private void InstallLocalFirmware()
        {
            // The install task is not awaited: it is handed to FailOnFaulted and runs with no
            // cancellation. The same pattern applies to the latest-firmware install below.
            firmwareInstaller.InstallFirmwareAsync(cameraService.GetCamera(cameraId).Device, LocalFirmwareFilePath, CancellationToken.None).FailOnFaulted();
        }

        private void InstallLatestFirmware()
        {
            firmwareInstaller.InstallFirmwareAsync(cameraService.GetCamera(cameraId).Device, latestFirmwareInfo, CancellationToken.None).FailOnFaulted();
        }

        private bool ShowUpgradeConfirmationDialog()
        {
            return viewService.ShowMessageBox(Resources.FirmwareUpgradeConfirmation_Text,
                                              Resources.FirmwareUpgradeConfirmation_Title,
                                              System.Windows.MessageBoxButton.YesNo,
                                              System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes;
        }

        private async Task SelectLocalFileAsync()
        {
            var openFileDialogSettings = new OpenFileDialogSettings { Filter = "Firmware files (*.bin)|*.bin", InitialDirectory = lastChosenFirmwareFilePath};
            // The dialog result is a nullable bool, and comparing it with true treats both null
            // and false as a cancelled pick.
            if (viewService.ShowOpenFileDialog(this, openFileDialogSettings) == true)
            {
                lastChosenFirmwareFilePath = openFileDialogSettings.FileName;
                // Validation is checked against the camera's serial number, and a progress dialog
                // is shown while it runs.
                var result = await ValidateFirmwareFileAsync(lastChosenFirmwareFilePath);
                if (result.IsValid)
                {
                    LocalFirmwareFilePath = lastChosenFirmwareFilePath;
                    UpgradeFromLocalFile = true;
                }
                else
                {
                    // The rejection message is built with the current ModelName.
                    ShowInvalidFirmwareFileMessageBox(result.GetMessage(ModelName));
                }
            }
            // Runs for cancelled and rejected picks too, so derived values such as CanUpgrade and
            // ShowLocalFileLink are always re-read by the view.
            NotifyAllPropertiesChanged();
        }

        private Task<IFirmwareValidationResult> ValidateFirmwareFileAsync(string firmwareFilePath)
        {
            var firmwareValidationTask = firmwareValidator.ValidateFirmwareFileAsync(cameraService.GetCamera(cameraId).SerialNumber, firmwareFilePath, CancellationToken.None);
            // The validation task is already running when it is passed in; the progress service
            // shows a dialog around it and passes its result through.
            return progressService.ShowProgressDialogAsync(firmwareValidationTask, Resources.FirmwareValidationTitle, Resources.FirmwareValidationProgressText);
        }

        private void ShowInvalidFirmwareFileMessageBox(string message)
        {
            viewService.ShowMessageBox(message, Resources.InvalidFirmwareFileTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

    }
}
