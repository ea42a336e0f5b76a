/*
 * Drives the wizard's last page: it installs the cameras chosen earlier, shows progress per
 * installation step, and lets the user retry cameras that failed. ApplyConfigurationResult starts
 * a run: HTTPS is configured, then the install service is called with callbacks that build the
 * step list, report per-camera and per-NVR statuses, and report firmware download bytes. Status
 * reports land in two dictionaries guarded by syncObj, and SetInstallationStatus maps them onto
 * one ongoing step. Download steps also start a 500 ms polling loop that copies byte totals,
 * guarded by progressLocker, into the step. When every camera succeeds the wizard moves on;
 * otherwise failed cameras are listed, and the retry command factory-defaults the selected ones
 * and adds successes back to the stored configuration result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Web.Net;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SetupWizard.Finish.Private;
using CameraCompanion.SetupWizard.Https;
using CameraCompanion.SetupWizard.InstallCameras;
using Common.Extensions;
using Common.Help;

namespace CameraCompanion.SetupWizard.Finish
{
    /// <summary>
    /// Keeps state across the first install run and any later retries: the step list and status
    /// dictionaries fill during the run, while sitePassword and storedConfigurationResult are kept
    /// for the retry command.
    /// </summary>
    internal class FinishControlViewModel : WizardPageViewModelBase, IFinishControlViewModel
    {
        /// <summary>
        /// Leaves the page; called when there is nothing to install and when every camera installed
        /// successfully.
        /// </summary>
        private readonly Func<Task> navigateToNext;
        private readonly ICommandManagerService commandManager;
        private readonly IInstallService installService;
        private readonly IPasswordService passwordService;
        private readonly IWizardCameraFactory wizardCameraFactory;
        private readonly IWizardHttpsConfigurationService wizardHttpsConfigurationService;
        private readonly IDelayService delayService;
        private readonly IPostInstallStatusProcessor postInstallStatusProcessor;
        private readonly IRetryInstallCameraService retryInstallCameraService;
        private readonly Func<WizardCamera, CameraInstallStatus, ICameraInstallViewModel> cameraInstallViewModelProvider;
        private readonly Func<ProgressStepParameters, IProgressStep> progressStepProvider;
        /// <summary>
        /// One entry per distinct model among the cameras being installed; HandleProgress finds
        /// entries by model name and sums their download info into the shared byte counters.
        /// </summary>
        private readonly IList<FirmwareProgress> cameraFirmwareDownloadProgress = new List<FirmwareProgress>();
        /// <summary>
        /// As the camera list, but one entry per distinct model among the NVRs to upgrade.
        /// </summary>
        private readonly IList<FirmwareProgress> nvrFirmwareDownloadProgress = new List<FirmwareProgress>();
        /// <summary>
        /// Latest reported status per camera video source, keyed by GetCameraInstallationStatusKey;
        /// SetInstallationStatus reads it to choose the ongoing step.
        /// </summary>
        private readonly Dictionary<string, InstallationStatus> cameraInstallationStatuses = new Dictionary<string, InstallationStatus>();
        /// <summary>
        /// Latest reported status per NVR; in SetInstallationStatus these are checked before any
        /// camera status.
        /// </summary>
        private readonly Dictionary<Device, InstallationStatus> nvrInstallationStatuses = new Dictionary<Device, InstallationStatus>();
        /// <summary>
        /// Cancels the firmware download token; it is passed to several steps so the skip action
        /// can be offered from them.
        /// </summary>
        private readonly RelayCommand skipDownloadCommand;

        /// <summary>
        /// How often ScheduleUiUpdateAsync copies the byte counters into the download step.
        /// </summary>
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Bytes per mebibyte (2^20), so 5242880 bytes shows as 5.00.
        /// </summary>
        private const int MegaByteDivider = 1048576;
        private const int DecimalPlaces = 2;

        /// <summary>
        /// Guards the two status dictionaries and the step evaluation that follows each report.
        /// </summary>
        private readonly object syncObj = new object();
        /// <summary>
        /// Guards downloadedBytes and totalBytesToDownload, which HandleProgress writes and the
        /// polling loop reads.
        /// </summary>
        private readonly object progressLocker = new object();

        /// <summary>
        /// Byte sums for the firmware list most recently updated by HandleProgress; reset to zero
        /// whenever a download step starts.
        /// </summary>
        private double downloadedBytes;
        private double totalBytesToDownload;
        /// <summary>
        /// Created anew for each run; its token goes to the install service and to the polling
        /// delay, so SkipDownLoad stops both.
        /// </summary>
        private CancellationTokenSource downloadCancellationTokenSource;
        /// <summary>
        /// Password used for the install run, kept so that retries use the same one.
        /// </summary>
        private string sitePassword;
        /// <summary>
        /// The configuration result with failed cameras removed; successful retries add cameras
        /// back to it.
        /// </summary>
        private ConfigurationResult storedConfigurationResult;
        /// <summary>
        /// Set when the first run ends with at least one failed camera; it collapses
        /// ProgressVisibility and is exposed as FirstInstallationFailed.
        /// </summary>
        private bool firstInstallationCompletedWithFailures;

        public FinishControlViewModel(
            Func<Task> navigateToNext,
            ICommandManagerService commandManager,
            IInstallService installService,
            IPasswordService passwordService,
            IDelayService delayService,
            Func<ProgressStepParameters, IProgressStep> progressStepProvider,
            IWizardCameraFactory wizardCameraFactory,
            IWizardHttpsConfigurationService wizardHttpsConfigurationService,
            IPostInstallStatusProcessor postInstallStatusProcessor,
            IRetryInstallCameraService retryInstallCameraService,
            Func<WizardCamera, CameraInstallStatus, ICameraInstallViewModel> cameraInstallViewModelProvider)
        {
            this.commandManager = commandManager;
            this.installService = installService;
            this.passwordService = passwordService;
            this.delayService = delayService;
            this.progressStepProvider = progressStepProvider;
            this.wizardCameraFactory = wizardCameraFactory;
            this.wizardHttpsConfigurationService = wizardHttpsConfigurationService;
            this.postInstallStatusProcessor = postInstallStatusProcessor;
            this.retryInstallCameraService = retryInstallCameraService;
            this.cameraInstallViewModelProvider = cameraInstallViewModelProvider;
            this.navigateToNext = navigateToNext;
            InstallationSteps = new ObservableCollection<IProgressStep>();
            CameraInstallViewModels = new ObservableCollection<ICameraInstallViewModel>();
            skipDownloadCommand = new RelayCommand(SkipDownLoad);
            // Retry is allowed only while at least one entry is selected and no entry is still
            // retrying.
            RetryCommand = new RelayCommandAsync(
                ExecuteRetryCameraAsync,
                () => CameraInstallViewModels.Any(vm => vm.IsSelected) && !IsRetryInProgress);
            // Subscribes each camera entry added later to HandleSelectionChanged, so selection is
            // mirrored across entries of one device.
            CameraInstallViewModels.CollectionChanged += HandleCameraInstallViewModelChanged;
        }

        public ObservableCollection<ICameraInstallViewModel> CameraInstallViewModels
        {
            get => Get<ObservableCollection<ICameraInstallViewModel>>();
            private set => Set(value);
        }
        
        public ICommand RetryCommand { get; }

        public override HelpId HelpId => HelpId.Finish;

        public override bool CanNavigateToPrevious => false;

        public override bool CanCancel
        {
            get => Get<bool>();
            // Setting also calls NotifyAllPropertiesChanged, so computed properties without
            // setters, such as ProgressVisibility, are refreshed with it.
            protected set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public override bool CanNavigateToNext
        {
            get => Get<bool>();

            protected set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Progress steps stay visible during the first run and are collapsed once that run ended
        /// with failures.
        /// </summary>
        public Visibility ProgressVisibility => 
            firstInstallationCompletedWithFailures ? 
                Visibility.Collapsed : 
                Visibility.Visible;

        public ObservableCollection<IProgressStep> InstallationSteps
        {
            get => Get<ObservableCollection<IProgressStep>>();
            private set => Set(value);
        }

        public bool FirstInstallationFailed => firstInstallationCompletedWithFailures;

        /// <summary>
        /// True while any entry is retrying; part of RetryCommand's can-execute check, which blocks
        /// overlapping retries.
        /// </summary>
        public bool IsRetryInProgress => CameraInstallViewModels.Any(vm => vm.IsRetryInProgress);

        /// <summary>
        /// Left empty: this page adds nothing to the configuration result.
        /// </summary>
        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        public override void ApplyConfigurationResult(
            ConfigurationResult configurationResult,
            WizardDirection direction)
        {
            // Starts the install without awaiting it; the direction is ignored and FailOnFaulted
            // handles a faulted task.
            ApplyConfigurationResultAsync(configurationResult).FailOnFaulted();
        }

        public override void OnUnloaded()
        {
            // Detaches the collection handler from the constructor and every selection handler
            // attached in HandleCameraInstallViewModelChanged.
            CameraInstallViewModels.CollectionChanged -= HandleCameraInstallViewModelChanged;

            foreach (var viewModel in CameraInstallViewModels)
            {
                viewModel.PropertyChanged -= HandleSelectionChanged;
            }
        }

        private void HandleCameraInstallViewModelChanged(object sender, NotifyCollectionChangedEventArgs collectionChanged)
        {
            // Only added entries need a selection subscription here.
            if (collectionChanged.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (var newCameraItem in collectionChanged.NewItems)
            {
                ((ICameraInstallViewModel)newCameraItem).PropertyChanged += HandleSelectionChanged;
            }
        }

        private void HandleSelectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangeEvent)
        {
            var viewModel = (ICameraInstallViewModel)sender;

            // Ignores every property other than IsSelected, such as Status updates.
            if (!propertyChangeEvent.PropertyName.Equals(nameof(viewModel.IsSelected)))
            {
                return;
            }
            
            // Entries sharing a serial number, for example one per video source, are kept in the
            // same selected state, so a retry acts on the whole device.
            foreach (var vm in CameraInstallViewModels.Where(vm => vm.WizardCamera.SerialNumber.Equals(viewModel.WizardCamera.SerialNumber)))
            {
                vm.IsSelected = viewModel.IsSelected;
            }
        }

        private async Task ExecuteRetryCameraAsync()
        {
            // Snapshot of the selection taken before awaiting, so later selection changes don't
            // alter which entries receive results.
            var selectedCameras = CameraInstallViewModels
                 .Where(vm => vm.IsSelected)
                 .ToList();

            if (!selectedCameras.Any())
            {
                return;
            }

            // Next stays disabled until the retry has finished.
            CanNavigateToNext = false;
            
            foreach (var camera in selectedCameras)
            {
                // Marking entries as retrying makes IsRetryInProgress true, which disables
                // RetryCommand until results arrive.
                camera.IsRetryInProgress = true;
            }
            NotifyAllPropertiesChanged();

            // Factory-defaults the selected cameras and installs them again with the site
            // password; progress arrives through HandleRetryProgressReport and the call cannot be
            // canceled.
            var results = await retryInstallCameraService.FactoryDefaultAndRetryInstallationAsync(
                selectedCameras.Select(vm => vm.WizardCamera).ToReadOnlyList(),
                sitePassword,
                HandleRetryProgressReport,
                CancellationToken.None);

            foreach (var result in results)
            {
                // Each result is applied to every selected entry with the same serial number;
                // successful entries are deselected so they drop out of the next retry.
                foreach (var viewModel in selectedCameras.Where(vm => vm.WizardCamera.SerialNumber.Equals(result.Camera.SerialNumber)))
                {
                    viewModel.Status = result.Status;
                    viewModel.IsRetryInProgress = false;

                    if (result.IsSuccessful)
                    {
                        viewModel.IsSelected = false;
                    }
                }

                // Add to storedConfigurationResult if camera is successfully retried
                if (result.IsSuccessful)
                {
                    // Adds a new WizardCamera built from the result's camera, so later pages
                    // receive the recovered device along with those that succeeded the first time.
                    storedConfigurationResult.AddedCameras.Add(wizardCameraFactory.Create(result.Camera));
                }
            }

            CanNavigateToNext = true;
            NotifyAllPropertiesChanged();
        }

        private void HandleRetryProgressReport(string serialNumber, CameraInstallStatus status)
        {
            // Progress updates every entry with that serial number; the three failure statuses
            // below end the retry for that entry early, so its retrying flag clears before the
            // final results return.
            foreach (var viewModel in CameraInstallViewModels.Where(vm => vm.WizardCamera.SerialNumber.Equals(serialNumber)))
            {
                viewModel.Status = status;

                if (status == CameraInstallStatus.InvalidCredentials
                    || status == CameraInstallStatus.NoContact
                    || status == CameraInstallStatus.FactoryDefaultError)
                {
                    viewModel.IsRetryInProgress = false;
                }
            }
        }

        private async Task ApplyConfigurationResultAsync(ConfigurationResult configurationResult)
        {
            // Cancel stays off for the rest of this page; Next stays off until the run ends.
            CanCancel = false;
            CanNavigateToNext = false;

            // Nothing to install: Next is enabled, command states are refreshed and the page moves
            // on at once.
            if (!configurationResult.HasCameras)
            {
                CanNavigateToNext = true;
                commandManager.InvalidateRequerySuggested();
                await navigateToNext();
                return;
            }

            // Cameras added from another site are left out of installation.
            var wizardCameras = configurationResult.AddedCameras.Where(c => !c.IsAddedFromOtherSite).ToList();
            // If every camera came from another site, the page is left without enabling Next.
            if (!wizardCameras.Any())
            {
                await navigateToNext();
                return;
            }

            // Shows the preparing step before HTTPS setup; it is added only to an empty list, so
            // it becomes the first step.
            AddPreparingStep();

            // HTTPS is configured for all added cameras, including those from other sites.
            await wizardHttpsConfigurationService.ConfigureHttpsAndUpdateCacheAsync(configurationResult.AddedCameras);

            // A non-blank password in the result takes precedence; otherwise the password
            // service's value is used.
            sitePassword = !string.IsNullOrWhiteSpace(configurationResult.Password) 
                ? configurationResult.Password 
                : passwordService.Password;

            downloadCancellationTokenSource = new CancellationTokenSource();
            // SetInstallationSteps builds the step list, the two status reporters move the ongoing
            // step, and HandleProgress feeds the download byte counters.
            var installResults = await installService.InstallDevicesAsync(
                wizardCameras,
                sitePassword,
                ReportCameraInstallationStatus,
                ReportNvrInstallationStatus,
                HandleProgress,
                SetInstallationSteps,
                downloadCancellationTokenSource.Token);
            
            // Either moves to the next page or lists the failed cameras.
            await HandleInstallResultAsync(installResults, configurationResult);

            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Finds the reported model's entry in each list and recomputes that list's byte totals;
        /// for a model in both lists the camera sums are computed first and then replaced by the
        /// NVR sums.
        /// </summary>
        private void HandleProgress(FirmwareDownloadProgress downloadProgress)
        {
            lock (progressLocker)
            {
                var camera = cameraFirmwareDownloadProgress.FirstOrDefault(p => p.Model == downloadProgress.ModelName);
                if (camera != null)
                {
                    HandleProgress(cameraFirmwareDownloadProgress, downloadProgress, camera);
                }

                var nvr = nvrFirmwareDownloadProgress.FirstOrDefault(p => p.Model == downloadProgress.ModelName);
                if (nvr != null)
                {
                    HandleProgress(nvrFirmwareDownloadProgress, downloadProgress, nvr);
                }
            }
        }

        private void HandleProgress(
            IEnumerable<FirmwareProgress> firmwareDownloadProgress,
            FirmwareDownloadProgress downloadProgress,
            FirmwareProgress firmwareProgress)
        {
            firmwareProgress.DownloadInfo = downloadProgress.DownloadTaskProgress;

            // Totals are rebuilt from zero over every entry of this list that has reported, e.g.
            // model A at 4 of 10 MB and model B at 0 of 20 MB gives 4 of 30 MB.
            totalBytesToDownload = 0.0;
            downloadedBytes = 0.0;
            foreach (var download in firmwareDownloadProgress.Where(p => p.DownloadInfo != null).Select(p => p.DownloadInfo))
            {
                totalBytesToDownload += download.TotalBytes;
                downloadedBytes += download.BytesReceived;
            }
        }

        private void AddPreparingStep()
        {
            // The emptiness check keeps a repeated ApplyConfigurationResult from adding a second
            // preparing step.
            if (InstallationSteps.IsEmpty())
            {
                InstallationSteps.Add(progressStepProvider(
                    new ProgressStepParameters(Properties.Resources.FinishControlViewModel_PreparingStep, InstallationStatus.Preparing, skipDownloadCommand)));
                // Preparing is ongoing from the start; UpdateInstallationStatus marks it Done once
                // another step begins.
                InstallationSteps.First().Status = ProgressStepStatus.Ongoing;
            }
        }

        private void SetInstallationSteps(
            InstallationCameras installationCameras,
            InstallationNvrs installationNvrs)
        {
            // NVR steps are added before camera steps, matching SetInstallationStatus, which
            // checks NVR statuses first.
            if (installationNvrs.Nvrs.Any())
            {
                AddNvrInstallationSteps(installationNvrs);
            }

            AddCameraInstallationSteps(installationCameras);
        }

        private void AddNvrInstallationSteps(InstallationNvrs installationNvrs)
        {
            // Download and upload steps exist only when some NVR needs new firmware.
            if (installationNvrs.NvrsToUpgrade.Any())
            {
                AddNvrFirmwareInstallationSteps();
            }
            
            // One progress entry per distinct model, since download progress is reported by model
            // name.
            foreach (var nvr in installationNvrs.NvrsToUpgrade.DistinctBy(n => n.ModelName))
            {
                nvrFirmwareDownloadProgress.Add(new FirmwareProgress(nvr.ModelName));
            }

            InstallationSteps.Add(progressStepProvider(
                new ProgressStepParameters(Properties.Resources.FinishControlViewModel_ConfigureNvrStep, InstallationStatus.NvrConfiguration, skipDownloadCommand)));

            lock (syncObj)
            {
                foreach (var nvr in installationNvrs.Nvrs)
                {
                    // Each NVR starts at the first step's status, the preparing step's when it was
                    // added first; Preparing matches no step-choosing branch in
                    // SetInstallationStatus.
                    nvrInstallationStatuses[nvr] = InstallationSteps.First().InstallationStatus;
                }
            }

            NotifyAllPropertiesChanged();
        }

        private void AddNvrFirmwareInstallationSteps()
        {
            // Both NVR firmware steps pass no command, so no skip action is attached to them.
            InstallationSteps.Add(progressStepProvider(
                new ProgressStepParameters(Properties.Resources.FinishControlViewModel_DownloadNvrStep, InstallationStatus.NvrDownload, null)));
            InstallationSteps.Add(progressStepProvider(
                new ProgressStepParameters(Properties.Resources.FinishControlViewModel_UploadNvrStep, InstallationStatus.NvrUpload, null)));
        }

        private void AddCameraInstallationSteps(InstallationCameras installationCameras)
        {
            // Download and upload steps exist only when some camera product needs an upgrade.
            if (installationCameras.CameraProductsToUpgrade.Any())
            {
                AddCameraFirmwareInstallationSteps();
            }

            // Entries are added for every installed model; models that never report keep a null
            // DownloadInfo and are left out of the sums.
            foreach (var camera in installationCameras.InstallCameras.DistinctBy(c => c.ModelName))
            {
                cameraFirmwareDownloadProgress.Add(new FirmwareProgress(camera.ModelName));
            }

            // Must occur before configure step
            if (installationCameras.InstallCameras.Any(camera => camera.ShouldFormatSdCard))
            {
                InstallationSteps.Add(progressStepProvider(
                new ProgressStepParameters(
                    Properties.Resources.FinishControlViewModel_Formatting,
                    InstallationStatus.CameraFormatSdCard,
                    skipDownloadCommand)));
            }

            InstallationSteps.Add(progressStepProvider(
                new ProgressStepParameters(
                    Properties.Resources.FinishControlViewModel_ConfigureStep,
                    InstallationStatus.CameraConfiguration,
                    skipDownloadCommand)));

            foreach (var camera in installationCameras.InstallCameras.Distinct((cam1, cam2) => cam1.SerialNumber == cam2.SerialNumber))
            {
                // One initial entry per serial number, keyed with that entry's video source index;
                // other video sources get their own keys when first reported.
                cameraInstallationStatuses[GetCameraInstallationStatusKey(camera)] = InstallationSteps.First().InstallationStatus;
            }

            NotifyAllPropertiesChanged();
        }

        private void AddCameraFirmwareInstallationSteps()
        {
            InstallationSteps.Add(progressStepProvider(
                new ProgressStepParameters(
                    Properties.Resources.FinishControlViewModel_DownloadCameraStep,
                    InstallationStatus.CameraDownload,
                    skipDownloadCommand)));
            InstallationSteps.Add(progressStepProvider(
                new ProgressStepParameters(Properties.Resources.FinishControlViewModel_UploadCameraStep, InstallationStatus.CameraUpload, null)));
        }

        private void SkipDownLoad()
        {
            // Cancels the token shared by the install service and the polling loop; once a camera
            // then reports DownloadCanceled, HandleFirmwareUpgradeSkipStatus marks the camera
            // firmware steps Skipped.
            downloadCancellationTokenSource.Cancel();
        }

        private void ReportCameraInstallationStatus(InstallationStatus status, InstallCamera camera)
        {
            lock (syncObj)
            {
                var cameraKey = GetCameraInstallationStatusKey(camera);
                // Records the latest status for this video source, then re-evaluates the ongoing
                // step under the same lock.
                cameraInstallationStatuses[cameraKey] = status;
                Log.Info($"Camera: {cameraKey}, status: {status}");
                SetInstallationStatus();
            }
        }

        private static string GetCameraInstallationStatusKey(InstallCamera camera)
        {
            // Serial number and video source index, e.g. serial S with index 1 gives "S - 1", so
            // each source of one camera is tracked separately.
            return camera.SerialNumber + " - " + camera.VideoSourceIndex;
        }

        private void ReportNvrInstallationStatus(InstallationStatus status, Device nvr)
        {
            lock (syncObj)
            {
                nvrInstallationStatuses[nvr] = status;
                Log.Info($"Recorder: {nvr} , status: {status}");
                SetInstallationStatus();
            }
        }

        /// <summary>
        /// Chooses one ongoing step from all recorded statuses in a fixed order: NVR download,
        /// upload, configuration, then camera download, upload, SD card formatting, configuration.
        /// The first status held by any device wins, so with an NVR at configuration and a camera
        /// at download, the NVR configuration step stays ongoing.
        /// </summary>
        private void SetInstallationStatus()
        {
            // Prompts a re-evaluation of command can-execute states after every report.
            commandManager.InvalidateRequerySuggested();

            HandleFirmwareUpgradeSkipStatus();

            if (nvrInstallationStatuses.Values.Any(s => s == InstallationStatus.NvrDownload))
            {
                UpdateNvrDownloadStatus();
            }
            else if (nvrInstallationStatuses.Values.Any(s => s == InstallationStatus.NvrUpload))
            {
                UpdateInstallationStatus(InstallationStatus.NvrUpload);
            }
            else if (nvrInstallationStatuses.Values.Any(s => s == InstallationStatus.NvrConfiguration))
            {
                UpdateInstallationStatus(InstallationStatus.NvrConfiguration);
            }
            else if (cameraInstallationStatuses.Values.Any(s => s == InstallationStatus.CameraDownload))
            {
                UpdateCameraDownloadStatus();
            }
            else if (cameraInstallationStatuses.Values.Any(s => s == InstallationStatus.CameraUpload))
            {
                UpdateInstallationStatus(InstallationStatus.CameraUpload);
            }
            else if (cameraInstallationStatuses.Values.Any(s => s == InstallationStatus.CameraFormatSdCard))
            {
                UpdateInstallationStatus(InstallationStatus.CameraFormatSdCard);
            }
            else if (cameraInstallationStatuses.Values.Any(s => s == InstallationStatus.CameraConfiguration))
            {
                // While any camera holds DownloadCanceled, the configuration step is not made
                // ongoing here.
                if (cameraInstallationStatuses.Values.All(s => s != InstallationStatus.DownloadCanceled))
                {
                    UpdateInstallationStatus(InstallationStatus.CameraConfiguration);
                }
            }
        }

        private void UpdateNvrDownloadStatus()
        {
            // Single throws unless exactly one NVR download step exists.
            var step = InstallationSteps.Single(s => s.InstallationStatus == InstallationStatus.NvrDownload);
            // Already ongoing means the polling loop is running; returning here keeps one loop per
            // step despite repeated reports.
            if (step.Status == ProgressStepStatus.Ongoing)
            {
                return;
            }
            UpdateInstallationStatus(InstallationStatus.NvrDownload);
            Log.Info($"Starting updating of NVR download progress {step.InstallationStatus}.");
            // Counters start from zero for this download; HandleProgress fills them as bytes
            // arrive.
            lock (progressLocker)
            {
                totalBytesToDownload = 0.0;
                downloadedBytes = 0.0;
            }

            // Starts the polling loop without awaiting it.
            ScheduleUiUpdateAsync(step).FailOnFaulted();
        }

        private void UpdateCameraDownloadStatus()
        {
            // As UpdateNvrDownloadStatus: only the first report starts the polling loop for the
            // camera download step.
            var step = InstallationSteps.Single(s => s.InstallationStatus == InstallationStatus.CameraDownload);
            if (step.Status == ProgressStepStatus.Ongoing)
            {
                return;
            }
            UpdateInstallationStatus(InstallationStatus.CameraDownload);
            Log.Info($"Starting updating of camera download progress {step.InstallationStatus}");
            lock (progressLocker)
            {
                totalBytesToDownload = 0.0;
                downloadedBytes = 0.0;
            }

            ScheduleUiUpdateAsync(step).FailOnFaulted();
        }

        private void HandleFirmwareUpgradeSkipStatus()
        {
            // Once any camera reports a canceled download, both camera firmware steps become
            // Skipped, which UpdateInstallationStatus then leaves unchanged.
            if (cameraInstallationStatuses.Values.Any(s => s == InstallationStatus.DownloadCanceled))
            {
                lock (syncObj)
                {
                    foreach (var step in InstallationSteps.Where(step => step.InstallationStatus == InstallationStatus.CameraDownload 
                                                                         || step.InstallationStatus == InstallationStatus.CameraUpload))
                    {
                        step.Status = ProgressStepStatus.Skipped;
                    }
                }
            }
        }

        /// <summary>
        /// Marks every step whose status matches as Ongoing, and every other step that has started
        /// as Done. Skipped steps and steps still at NotStarted keep their state, so a step that never
        /// ran is not shown as finished.
        /// </summary>
        private void UpdateInstallationStatus(InstallationStatus status)
        {
            // For example, steps Preparing (Ongoing), CameraDownload and CameraConfiguration (both
            // NotStarted) given CameraDownload become Done, Ongoing and NotStarted.
            foreach (var step in InstallationSteps)
            {
                if (step.InstallationStatus == status)
                {
                    step.Status = ProgressStepStatus.Ongoing;
                }
                else if (step.Status != ProgressStepStatus.Skipped && step.Status != ProgressStepStatus.NotStarted)
                {
                    step.Status = ProgressStepStatus.Done;
                }
            }
        }

        private async Task ScheduleUiUpdateAsync(IProgressStep step)
        {
            try
            {
                double totalBytesToDownloadLocal;
                double downloadedBytesLocal;
                // Both counters are read under one lock so the pair is consistent.
                lock (progressLocker)
                {
                    totalBytesToDownloadLocal = totalBytesToDownload;
                    downloadedBytesLocal = downloadedBytes;
                }

                // Converts to megabytes rounded to two places, e.g. 1572864 bytes gives 1.5.
                step.TotalMegabytes = Math.Round(totalBytesToDownloadLocal / MegaByteDivider, DecimalPlaces);
                step.DownloadedMegabytes = Math.Round(downloadedBytesLocal / MegaByteDivider, DecimalPlaces);

                Log.Debug($"{step.InstallationStatus}: {step.DownloadedMegabytes} / {step.TotalMegabytes}");

                // A step already Done with nothing downloaded counts as skipped and ends the loop.
                var isSkipped = step.TotalMegabytes == 0 && step.DownloadedMegabytes == 0 && step.Status == ProgressStepStatus.Done;
                // Polling goes on while not canceled and not complete; a zero total means sizes
                // have not arrived yet. E.g. 4 of 30 MB continues, 30 of 30 MB stops.
                if (!downloadCancellationTokenSource.IsCancellationRequested 
                    && !isSkipped 
                    && (step.TotalMegabytes <= 0 || step.DownloadedMegabytes < step.TotalMegabytes))
                {
                    // Cancellation during the wait throws OperationCanceledException, caught
                    // below, which ends the loop.
                    await delayService.WaitAsync(UpdateInterval, downloadCancellationTokenSource.Token);
                    // Each pass schedules the next without awaiting it, so every update runs as a
                    // new task.
                    ScheduleUiUpdateAsync(step).FailOnFaulted();
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Firmware download canceled");
            }
        }

        private async Task HandleInstallResultAsync(
            IEnumerable<CameraInstallResult> result,
            ConfigurationResult configurationResult)
        {
            // No failed result, including an empty result list: the page moves on without listing
            // cameras.
            if (!result.Where(c => !c.IsSuccessful).Any())
            {
                await navigateToNext();
                return;
            }

            // The processor turns install results into one status per camera; each becomes a
            // listed entry, successful ones included.
            foreach (var singleResult in await postInstallStatusProcessor.ProcessInstallResultAsync(result, CancellationToken.None))
            {
                var installCamera = singleResult.Camera;
                var wizardCamera = wizardCameraFactory.Create(installCamera);

                CameraInstallViewModels.Add(cameraInstallViewModelProvider(wizardCamera, singleResult.Status));
                if (!singleResult.IsSuccessful)
                {
                    // Failed cameras are removed from the result passed on to later pages. A retry
                    // that succeeds adds them back through storedConfigurationResult. The factory
                    // builds a new object, so the stored one is found by serial and video source.
                    configurationResult.AddedCameras.Remove(configurationResult.AddedCameras.FirstOrDefault(c => new WizardCameraComparer().Equals(c, wizardCamera)));
                }
            }
            
            // Kept for retries, which add recovered cameras to this same object.
            storedConfigurationResult = configurationResult;
            firstInstallationCompletedWithFailures = true;
            NotifyAllPropertiesChanged();
            // Next is enabled so the user can go on without retrying, carrying only the cameras
            // that succeeded.
            CanNavigateToNext = true;
            commandManager.InvalidateRequerySuggested();
        }
    }
}
