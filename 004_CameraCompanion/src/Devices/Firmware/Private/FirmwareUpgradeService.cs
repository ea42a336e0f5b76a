/*
 * Plans and runs firmware upgrades for a batch of devices, splitting the batch into NVR entries
 * (product type PritaRo), cameras linked to one of those NVRs, and all other cameras. Each other
 * camera gets its own maintenance sequence: install, then wait for the restart and run
 * post-upgrade work. For each NVR, every linked device's sequence waits for the linked cameras'
 * installs, then for the NVR install (after recordings are stopped), then for the NVR's
 * post-upgrade work. Lazy tasks make each shared NVR step run once, whichever sequence reaches it
 * first. Failures go into two per-run dictionaries and are shown in one dialog after every task
 * ends and the site is resynchronized, while a semaphore keeps runs from overlapping.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
    using Axis.Core.Contracts;
    using Axis.Core.Extensions;
    using Axis.Core.Logging;
    using Telvonex.Firmware;
    using Axis.UI.Mvvm;
    using Axis.Web;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Configuration.Operations;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.Firmware.Nvr;
    using CameraCompanion.Devices.Firmware.PostOperations;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Devices.Restart;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
    using CameraCompanion.Sites.InternetSites;
    using global::Common.Extensions;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Class that is retponsible for installing firmware on cameras
    /// </summary>
    internal class FirmwareUpgradeService : IFirmwareUpgradeService, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Only stores the collaborators; none of them is checked for null here.
        /// </summary>
        public FirmwareUpgradeService(
            IFirmwareInstaller firmwareInstaller,
            IBlockingConfigurationOperationService maintenanceOperationService,
            IDeviceRestarter deviceRestarter,
            IViewService viewService,
            IPostFirmwareUpgradeService postFirmwareUpgradeService,
            INvrRelatedDevicesCacheService nvrRelatedDevicesCacheService,
            IDeviceInfoCache deviceInfoCache,
            IRecordingController recordingController,
            IFirmwareUpgradesRefresher firmwareUpgradesRefresher,
            IConnectionStatusService connectionStatusService,
            IInternetSiteSyncService internetSiteSyncService,
            INvrModelInfoService nvrModelInfoService)
        {
            this.firmwareInstaller = firmwareInstaller;
            this.maintenanceOperationService = maintenanceOperationService;
            this.deviceRestarter = deviceRestarter;
            this.viewService = viewService;
            this.postFirmwareUpgradeService = postFirmwareUpgradeService;
            this.nvrRelatedDevicesCacheService = nvrRelatedDevicesCacheService;
            this.deviceInfoCache = deviceInfoCache;
            this.recordingController = recordingController;
            this.firmwareUpgradesRefresher = firmwareUpgradesRefresher;
            this.connectionStatusService = connectionStatusService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.nvrModelInfoService = nvrModelInfoService;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Entry point; the whole run executes inside a logging context, and concurrent callers
        /// queue on the semaphore rather than interleaving.
        /// </summary>
        public Task UpgradeAsync(IReadOnlyCollection<FirmwareUpgradeInfoBase> upgradeInfoList)
        {
            return Log.Context(
                async () =>
                {
                    // Runs before the try block, so a null list throws without acquiring or
                    // releasing the semaphore and without triggering a refresh.
                    Parameter.RequiresNotNull(upgradeInfoList, nameof(upgradeInfoList));

                    try
                    {
                        await this.upgradeSemaphoreSlim.WaitAsync();

                        // Both failure maps are replaced per run, so errors from an earlier run
                        // never reach this run's dialog; the semaphore ensures no other run is
                        // still writing to them.
                        this.failedFirmwareDownloads = new ConcurrentDictionary<Device, ErrorDialogInfo>();
                        this.failedFirmwareUpgrades = new ConcurrentDictionary<Device, ErrorDialogInfo>();

                        Log.Info("Upgrading: {0}", string.Join(",", upgradeInfoList.Select(upgrade => upgrade)));

                        // NVRs are recognised purely by product type PritaRo; everything else is
                        // handled as a camera.
                        IReadOnlyList<FirmwareUpgradeInfoBase> upgradingNvrList =
                            upgradeInfoList
                                .Where(upgradeInfo => upgradeInfo.ProductType == ProductType.PritaRo)
                                .ToReadOnlyList();

                        // Cameras from the same batch that the cache reports as affected by, or
                        // connected to, any NVR in this batch; their install must be coordinated
                        // with that NVR.
                        IReadOnlyList<FirmwareUpgradeInfoBase> upgadingCamerasConnectedToUpgradingNvrList =
                            await this.GetUpgradesConnectedToNvrAsync(upgradeInfoList, upgradingNvrList);

                        // Except works on the entry instances, which match because the connected
                        // list is filtered from this same collection. Example: batch {N1, C1, C2}
                        // with C1 linked to N1 gives connected {C1} and unlinked {C2}.
                        IReadOnlyList<FirmwareUpgradeInfoBase> upgradingCamerasNotConnectedToUpgradingNvrList =
                            upgradeInfoList
                                .Where(info => info.ProductType != ProductType.PritaRo)
                                .Except(upgadingCamerasConnectedToUpgradingNvrList)
                                .ToReadOnlyList();

                        IReadOnlyCollection<Task> cameraUpgradeTasksForCamerasNotConnectedToUpgradingNvr =
                            this.CreateUpgradeTasksForCamerasNotConnectedToUpgradingNvr(
                                upgradingCamerasNotConnectedToUpgradingNvrList);

                        // Calling RunUpgradeForCameraConnectedToUpgradingNvrAsync here starts each
                        // linked camera install immediately; the NVR sequences built next only
                        // await these tasks and never start them again.
                        IReadOnlyList<UpgradeTask> upgradeTasksForCamerasConnectedToUpgradingNvr =
                            upgadingCamerasConnectedToUpgradingNvrList
                                .Select(upgradeInfo => new UpgradeTask(
                                    upgradeInfo.Device,
                                    this.RunUpgradeForCameraConnectedToUpgradingNvrAsync(upgradeInfo)))
                                .ToReadOnlyList();

                        IEnumerable<Task> upgradeTasksForNvrsAndConnectedCameras =
                            await this.CreateNvrUpgradeTasksAsync(
                                upgradingNvrList,
                                upgradeTasksForCamerasConnectedToUpgradingNvr);

                        // If any task faults, WhenAll throws only after all have finished, and
                        // that exception skips the site sync and the error dialog while the
                        // finally block still runs.
                        await Task.WhenAll(
                            cameraUpgradeTasksForCamerasNotConnectedToUpgradingNvr
                            .Concat(upgradeTasksForNvrsAndConnectedCameras));

                        // Resync happens before the dialog so refreshed firmware information is
                        // requested even when some devices failed.
                        await this.SynchronizeCurrentSiteAsync();

                        bool anyUpgradeErrors =
                            this.failedFirmwareDownloads.Any()
                            || this.failedFirmwareUpgrades.Any();

                        if (anyUpgradeErrors)
                        {
                            this.ShowErrorMessageDialog();
                        }
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the upgrade list is refreshed and
                        // the next queued run can proceed.
                        this.firmwareUpgradesRefresher.Refresh();
                        this.upgradeSemaphoreSlim.Release();
                    }
                });
        }

        public void Dispose()
        {
            this.upgradeSemaphoreSlim.Dispose();
        }

        #endregion

        #region Private

        /// <summary>
        /// Collects, per NVR serial, both the affected devices and the connected devices from the
        /// cache, then keeps the batch entries whose device appears in either set. The combined
        /// list may hold duplicates, which is harmless because it is only used for membership
        /// checks. An empty NVR list yields an empty result.
        /// </summary>
        private async Task<IReadOnlyList<FirmwareUpgradeInfoBase>> GetUpgradesConnectedToNvrAsync(
            IReadOnlyCollection<FirmwareUpgradeInfoBase> upgradeInfoList,
            IReadOnlyCollection<FirmwareUpgradeInfoBase> upgradingNvrList)
        {
            // Deferred query; it is enumerated by both loops below and projects the same serials
            // each time.
            IEnumerable<string> nvrSerialNumbers = upgradingNvrList.Select(info => info.Device.SerialNumber);

            IEnumerable<Device> devicesConnectedToUpgradingNvr = new List<Device>();

            foreach (string nvr in nvrSerialNumbers)
            {
                IEnumerable<Device> devicesConnectedToNvr = await this.nvrRelatedDevicesCacheService.GetAffectedDevicesAsync(nvr);
                devicesConnectedToUpgradingNvr = devicesConnectedToUpgradingNvr.Concat(devicesConnectedToNvr);
            }

            var tunnelDevicesConnectedToUpgradingNvr = new List<Device>();
            foreach (string nvr in nvrSerialNumbers)
            {
                tunnelDevicesConnectedToUpgradingNvr.AddRange(await this.nvrRelatedDevicesCacheService.GetConnectedDevicesAsync(nvr));
            }

            var allDevices = new List<Device>();
            allDevices.AddRange(devicesConnectedToUpgradingNvr);
            allDevices.AddRange(tunnelDevicesConnectedToUpgradingNvr);

            return
                upgradeInfoList
                    .Where(info => allDevices.Contains(info.Device))
                    .ToReadOnlyList();
        }

        /// <summary>
        /// Builds one maintenance sequence per camera: an install step wrapped with failure
        /// recording, then a step that waits for the restart and runs post-upgrade work. The
        /// install call sits inside the operation delegate, so it runs only when the sequence
        /// reaches that step.
        /// </summary>
        private IReadOnlyList<Task> CreateUpgradeTasksForCamerasNotConnectedToUpgradingNvr(
            IReadOnlyList<FirmwareUpgradeInfoBase> upgradeInfoList)
        {
            List<Task> tasks = new List<Task>();

            foreach (FirmwareUpgradeInfoBase upgradeFileInfo in upgradeInfoList)
            {
                // Status is captured before the install because the device will restart;
                // post-upgrade work later decides from this pre-upgrade value whether to wait for
                // the device at all.
                ConnectionStatus connectionStatus = this.connectionStatusService.GetStatus(upgradeFileInfo.Device.SerialNumber);

                tasks.Add(this.maintenanceOperationService.RunMaintenanceOperationsAsync(
                    upgradeFileInfo.Device.SerialNumber,
                    Actions.DoNothing,
                    new DeviceOperation(
                        device => this.UpgradeCameraTaskHandlerAsync(
                                this.firmwareInstaller.InstallFirmwareAsync(upgradeFileInfo),
                                upgradeFileInfo.Device),
                        CameraCompanion.Properties.Resources.FirmwareUpgrade_InstallingCamera),
                    new DeviceOperation(
                        device => PostFirmwareOperationTaskHandlerAsync(
                            this.PerformPostUpgradeOperationsAsync(
                                upgradeFileInfo.Device,
                                upgradeFileInfo.ProductType,
                                DeviceExecutionTriggers.DeviceUpgraded,
                                connectionStatus),
                            upgradeFileInfo.Device),
                        CameraCompanion.Properties.Resources.FirmwareUpgrade_CameraRestart)));
            }

            return tasks;
        }

        /// <summary>
        /// Installs firmware on a camera linked to an upgrading NVR and waits for it to come back;
        /// its post-upgrade service call is left to the NVR-driven sequence, which runs it after
        /// the NVR's own post-upgrade step. If the install handler throws, the restart wait is
        /// skipped.
        /// </summary>
        private async Task RunUpgradeForCameraConnectedToUpgradingNvrAsync(FirmwareUpgradeInfoBase info)
        {
            Device device = info.Device;

            await this.UpgradeCameraTaskHandlerAsync(
                this.firmwareInstaller.InstallFirmwareAsync(info),
                device);

            try
            {
                await this.deviceRestarter.WaitForDeviceRestartAsync(
                    info.ProductType,
                    device,
                    CancellationToken.None);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                // The model name is looked up only on failure, purely for the error dialog.
                string modelName = (await this.deviceInfoCache.GetDeviceInfoAsync(device)).ModelName;

                Log.Warn($"Failed to wait for {device}. Error: {ex}");

                this.failedFirmwareUpgrades.TryAdd(
                    device,
                    new ErrorDialogInfo(modelName, device.SerialNumber));

                // A device that drops its connection while restarting surfaces as an IOException;
                // it is recorded as failed but the task completes normally, while other errors
                // fault it.
                if (ex is IOException)
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Builds maintenance sequences for each NVR and its connected devices. An NVR with no
        /// model info, or with no affected devices in the cache, is logged and gets no tasks at
        /// all, so its firmware is not installed in this run.
        /// </summary>
        private async Task<IReadOnlyCollection<Task>> CreateNvrUpgradeTasksAsync(
            IReadOnlyList<FirmwareUpgradeInfoBase> upgradeInfoList,
            IReadOnlyList<UpgradeTask> upgradeTasksForCamerasConnectedToUpgradingNvr)
        {
            var upgradeTasks = new List<Task>();

            foreach (FirmwareUpgradeInfoBase nvrUpgradeFileInfo in upgradeInfoList)
            {
                NvrDeviceModelInfo nvrInfo = await this.nvrModelInfoService.TryGetNvrModelInfoAsync(nvrUpgradeFileInfo.Device);

                if (nvrInfo == null)
                {
                    Log.Warn($"Could not find NVR model info for {nvrUpgradeFileInfo.Device}.");
                    continue;
                }

                IEnumerable<Device> affectedDevices =
                    await this.nvrRelatedDevicesCacheService.GetAffectedDevicesAsync(nvrUpgradeFileInfo.Device.SerialNumber);

                if (!affectedDevices.Any())
                {
                    Log.Warn(
                        $"Unable to find any cameras connected to NVR: {nvrUpgradeFileInfo.Device}."
                        + " Aborting firmware installation for this NVR.");
                    continue;
                }

                // Only camera installs for this NVR's affected devices gate this NVR; the broader
                // connected-device set used earlier for classification is not consulted here.
                List<UpgradeTask> upgradeTasksForCameras =
                    upgradeTasksForCamerasConnectedToUpgradingNvr
                        .Where(upgradeTask => affectedDevices.Contains(upgradeTask.Device))
                        .ToList();

                IReadOnlyList<Task> nvrUpgradeTasks =
                    await this.GetNvrUpgradeTasksAsync(nvrUpgradeFileInfo, upgradeTasksForCameras, affectedDevices, nvrInfo);

                upgradeTasks.AddRange(nvrUpgradeTasks);
            }

            return upgradeTasks;
        }

        /// <summary>
        /// Builds one sequence per connected device plus one for the NVR itself. All sequences
        /// share three lazily started tasks (stop recordings, NVR install, NVR post-upgrade), so
        /// each runs once no matter how many sequences await it; the first sequence to read a Lazy
        /// Value starts that work.
        /// </summary>
        private async Task<IReadOnlyList<Task>> GetNvrUpgradeTasksAsync(
            FirmwareUpgradeInfoBase nvrUpgradeInfo,
            IReadOnlyList<UpgradeTask> upgradeTasksForCameras,
            IEnumerable<Device> connectedDevices,
            NvrDeviceModelInfo nvrInfo)
        {
            // Lazy keeps the NVR install from starting at construction and guarantees a single
            // install even though several operations read Value.
            Lazy<Task> nvrFirmwareUpgradeTask = new Lazy<Task>(
                () => this.firmwareInstaller.InstallFirmwareAsync(nvrUpgradeInfo));

            // Post-upgrade work for the NVR: wait for its restart, then run the post-upgrade
            // service with the NVR-dialog trigger.
            Lazy<Task> nvrPostUpgradeTask = new Lazy<Task>(
                () => PostFirmwareOperationTaskHandlerAsync(
                    this.PerformPostUpgradeOperationsAsync(
                        nvrInfo.Device,
                        NvrExecutionTrigger.NvrDialogUpgraded),
                    nvrUpgradeInfo.Device));

            // Deferred projection over already-running tasks, so each enumeration yields the same
            // tasks rather than starting new ones.
            IEnumerable<Task> deviceUpgradeTasks = upgradeTasksForCameras.Select(d => d.Task);

            // Only devices recording to a share on this NVR get their recordings stopped, and the
            // Lazy makes that happen once, just before the NVR install.
            var devicesWithShareOnNvr = await this.nvrRelatedDevicesCacheService.FilterDevicesWithShareOnNvrAsync(connectedDevices, nvrInfo.Device.SerialNumber);
            Lazy<Task> stopRecordings = new Lazy<Task>(() => this.StopRecordingsAsync(devicesWithShareOnNvr));

            var upgradeTasks = new List<Task>();
            foreach (Device connectedDevice in connectedDevices)
            {
                bool deviceIsBeingUpgraded = upgradeTasksForCameras.Any(upgradeTask => upgradeTask.Device.Equals(connectedDevice));
                var deviceOperations = new List<IDeviceOperation>();

                // With no linked camera installs, the wait-for-cameras step is left out and the
                // sequence starts directly at the NVR install step.
                if (deviceUpgradeTasks.Any())
                {
                    deviceOperations.Add(
                        new DeviceOperation(
                            device => Task.WhenAll(deviceUpgradeTasks),
                            deviceIsBeingUpgraded
                                ? CameraCompanion.Properties.Resources.FirmwareUpgrade_InstallingCamera
                                : CameraCompanion.Properties.Resources.FirmwareUpgrade_OtherCameras));
                }

                // Uses the static overload, which has no failure handling; failure recording for
                // the NVR install is done only by the NVR's own sequence.
                deviceOperations.Add(new WaitOperation(
                    () => UpgradeNvrTaskHandlerAsync(stopRecordings, nvrFirmwareUpgradeTask),
                    CameraCompanion.Properties.Resources.FirmwareUpgrade_InstallingNvr));

                // The directly-connected set is queried from the cache once per connected device.
                bool isDirectlyConnected =
                    (await nvrRelatedDevicesCacheService.GetDirectlyConnectedDevicesAsync(nvrInfo.Device.SerialNumber))
                    .Contains(connectedDevice);

                ConnectionStatus connectionStatusBeforeFirmwareUpgrade = connectionStatusService.GetStatus(
                    connectedDevice.SerialNumber);

                // A connected camera that is itself being upgraded gets NvrDialogUpgraded |
                // DeviceUpgraded; one that is not gets only NvrDialogUpgraded.
                deviceOperations.AddRange(this.GetDevicePostNvrUpgradeOperations(
                    nvrPostUpgradeTask,
                    connectedDevice,
                    deviceIsBeingUpgraded
                        ? DeviceExecutionTriggers.NvrDialogUpgraded | DeviceExecutionTriggers.DeviceUpgraded
                        : DeviceExecutionTriggers.NvrDialogUpgraded,
                    isDirectlyConnected,
                    connectionStatusBeforeFirmwareUpgrade));

                upgradeTasks.Add(this.maintenanceOperationService.RunMaintenanceOperationsAsync(
                    connectedDevice.SerialNumber,
                    Actions.DoNothing,
                    deviceOperations.ToArray()));
            }

            // The NVR's own sequence first waits for every linked camera install, so that sequence
            // does not start the NVR install before the cameras are done.
            var postNvrOperationsNvrOperation = new WaitOperation(
                () => Task.WhenAll(deviceUpgradeTasks),
                CameraCompanion.Properties.Resources.FirmwareUpgrade_OtherCameras);

            // Instance overload: stops recordings, installs, and records any failure in the
            // per-run maps instead of faulting.
            var nvrOperation = new DeviceOperation(
                device => this.UpgradeNvrTaskHandlerAsync(
                    nvrFirmwareUpgradeTask,
                    stopRecordings,
                    nvrUpgradeInfo.Device),
                CameraCompanion.Properties.Resources.FirmwareUpgrade_InstallingNvr);

            // Reads the same shared post-upgrade task that directly connected devices await.
            var postNvrUpgradeNvrOperation = new DeviceOperation(
                device => nvrPostUpgradeTask.Value,
                CameraCompanion.Properties.Resources.ConfigurationProgress_NvrRestart);
            upgradeTasks.Add(this.maintenanceOperationService.RunMaintenanceOperationsAsync(
                nvrInfo.Device.SerialNumber,
                Actions.DoNothing,
                new IDeviceOperation[]
                {
                    postNvrOperationsNvrOperation,
                    nvrOperation,
                    postNvrUpgradeNvrOperation
                }));

            return upgradeTasks.ToReadOnlyList();
        }

        /// <summary>
        /// Directly connected devices get two steps, NVR post-upgrade then their own restart wait
        /// and post-upgrade work, each with its own progress label. Others get one combined step
        /// under the NVR-restart label.
        /// </summary>
        private IReadOnlyCollection<IDeviceOperation> GetDevicePostNvrUpgradeOperations(
            Lazy<Task> nvrPostUpgradeTask,
            Device connectedDevice,
            DeviceExecutionTriggers executionTrigger,
            bool isDirectlyConnected,
            ConnectionStatus connectionStatusBeforeFirmwareUpgrade)
        {
            List<IDeviceOperation> deviceOperations = new List<IDeviceOperation>();

            if (isDirectlyConnected)
            {
                deviceOperations.Add(
                    new DeviceOperation(
                        device => nvrPostUpgradeTask.Value,
                        CameraCompanion.Properties.Resources.ConfigurationProgress_NvrRestart));

                deviceOperations.Add(
                    new DeviceOperation(
                        device => PostFirmwareOperationTaskHandlerAsync(
                            this.PerformPostUpgradeOperationsAsync(
                                connectedDevice,
                                ProductType.Camera,
                                executionTrigger,
                                connectionStatusBeforeFirmwareUpgrade),
                            connectedDevice),
                        CameraCompanion.Properties.Resources.FirmwareUpgrade_CameraRestart));
            }
            else
            {
                deviceOperations.Add(
                    new DeviceOperation(
                        device => this.ExecutePostNvrUpgradeTasksWithoutCameraRestartAsync(
                            nvrPostUpgradeTask.Value,
                            connectedDevice,
                            executionTrigger,
                            connectionStatusBeforeFirmwareUpgrade),
                        CameraCompanion.Properties.Resources.ConfigurationProgress_NvrRestart));
            }

            return deviceOperations.AsReadOnly();
        }

        /// <summary>
        /// The device's own post-upgrade work starts only after the NVR post-upgrade task ends; if
        /// that task faults, the exception propagates and the device part is skipped.
        /// </summary>
        private async Task ExecutePostNvrUpgradeTasksWithoutCameraRestartAsync(
            Task nvrPostUpgradeTask,
            Device connectedDevice,
            DeviceExecutionTriggers triggers,
            ConnectionStatus connectionStatusBeforeFirmwareUpgrade)
        {
            await nvrPostUpgradeTask;

            await PostFirmwareOperationTaskHandlerAsync(
                this.PerformPostUpgradeOperationsAsync(
                    connectedDevice,
                    ProductType.Camera,
                    triggers,
                    connectionStatusBeforeFirmwareUpgrade),
                connectedDevice);
        }

        /// <summary>
        /// Devices whose pre-upgrade status was neither Ok nor InvalidCredentials (for example an
        /// unreachable one) get no restart wait and no post-upgrade service call.
        /// </summary>
        private async Task PerformPostUpgradeOperationsAsync(
            Device device,
            ProductType productType,
            DeviceExecutionTriggers executionTriggers,
            ConnectionStatus connectionStatusBeforeFirmwareUpgrade)
        {
            if (connectionStatusBeforeFirmwareUpgrade != ConnectionStatus.Ok
                && connectionStatusBeforeFirmwareUpgrade != ConnectionStatus.InvalidCredentials)
            {
                return;
            }

            try
            {
                await this.deviceRestarter.WaitForDeviceRestartAsync(
                    productType,
                    device,
                    CancellationToken.None);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                // Failed waits are logged only for devices that were Ok; InvalidCredentials
                // devices fail without a warning.
                if (connectionStatusBeforeFirmwareUpgrade == ConnectionStatus.Ok)
                {
                    Log.Warn($"Failed to wait for {device}. Error: {ex}");
                }

                // An IOException returns early, so the post-upgrade service is not run for that
                // device and no error is raised.
                if (ex is IOException)
                {
                    return;
                }
                throw;
            }

            await this.postFirmwareUpgradeService.ExecuteAsync(device, executionTriggers);
        }

        /// <summary>
        /// NVR overload: failing to wait for the restart is only logged, and the post-upgrade
        /// service runs in every case.
        /// </summary>
        private async Task PerformPostUpgradeOperationsAsync(
            Device device,
            NvrExecutionTrigger executionTrigger)
        {
            try
            {
                await this.deviceRestarter.WaitForDeviceRestartAsync(
                    ProductType.PritaRo,
                    device,
                    CancellationToken.None);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to wait for NVR {device}. Error: {ex}");
            }

            await this.postFirmwareUpgradeService.ExecuteAsync(device, executionTrigger);
        }

        /// <summary>
        /// Stops recordings before installing. A web exception counts as a download failure with
        /// the serial as model-name fallback; any other non-fatal error counts as an upgrade
        /// failure with an empty fallback. Both are swallowed, so the returned task completes
        /// normally.
        /// </summary>
        private async Task UpgradeNvrTaskHandlerAsync(
            Lazy<Task> nvrUpgradeTask,
            Lazy<Task> stopRecordingsTask,
            Device device)
        {
            try
            {
                await stopRecordingsTask.Value;
                await nvrUpgradeTask.Value;
            }
            catch (AxisWebException ex)
            {
                Log.Warn($"Failed to download firmware file for NVR {device}. Error: {ex}");

                NvrDeviceModelInfo? info = await this.nvrModelInfoService.TryGetNvrModelInfoAsync(device);

                this.failedFirmwareDownloads.TryAdd(
                    device,
                    new ErrorDialogInfo(info?.ModelName ?? device.SerialNumber, device.SerialNumber));
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to upgrade NVR {device}. Error: {ex}");

                NvrDeviceModelInfo? info = await this.nvrModelInfoService.TryGetNvrModelInfoAsync(device);

                this.failedFirmwareUpgrades.TryAdd(
                    device,
                    new ErrorDialogInfo(info?.ModelName ?? string.Empty, device.SerialNumber));
            }
        }

        /// <summary>
        /// Awaits an already-started camera install and records any failure. A web exception
        /// becomes a download failure with the serial used when the model name is empty, and is
        /// rethrown as a firmware exception. Other non-fatal errors become upgrade failures;
        /// IOException is swallowed, everything else rethrown.
        /// </summary>
        private async Task UpgradeCameraTaskHandlerAsync(
            Task cameraUpgradeTask,
            Device device)
        {
            try
            {
                await cameraUpgradeTask;
            }
            catch (AxisWebException ex)
            {
                DeviceInfo deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(device);

                string modelName = !string.IsNullOrEmpty(deviceInfo.ModelName)
                    ? deviceInfo.ModelName
                    : device.SerialNumber;

                Log.Warn($"Failed to download firmware file for {device}. Error: {ex}");

                this.failedFirmwareDownloads.TryAdd(
                    device,
                    new ErrorDialogInfo(modelName, device.SerialNumber));

                throw new Telvonex.Firmware.FirmwareInfo.FirmwareException(ex.Message, ex);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                string modelName = (await this.deviceInfoCache.GetDeviceInfoAsync(device)).ModelName;

                Log.Warn($"Failed to upgrade {device}. Error: {ex}");

                this.failedFirmwareUpgrades.TryAdd(
                    device,
                    new ErrorDialogInfo(modelName, device.SerialNumber));

                if (ex is IOException)
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Logs and rethrows, so callers still see the post-upgrade failure; nothing is added to
        /// the failure maps here.
        /// </summary>
        private static async Task PostFirmwareOperationTaskHandlerAsync(
            Task postTask,
            Device device)
        {
            try
            {
                await postTask;
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to run post firmware operations for {device}. Error: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Download failures list model names only, upgrade failures list "model - serial", each
        /// section ending with a blank line. Example: one download failure for model X produces the
        /// download header, "X", then an empty line.
        /// </summary>
        private void ShowErrorMessageDialog()
        {
            StringBuilder dialogMessage = new StringBuilder();
            bool anyDownloadErrors = this.failedFirmwareDownloads.Any();

            if (anyDownloadErrors)
            {
                dialogMessage.AppendLine(CameraCompanion.Properties.Resources.FirmwareUpgradeService_FailedToDownloadFirmware);
                foreach (ErrorDialogInfo info in this.failedFirmwareDownloads.Values)
                {
                    dialogMessage.AppendLine(info.ModelName);
                }

                dialogMessage.AppendLine();
            }

            bool anyUpgradeErrors = this.failedFirmwareUpgrades.Any();

            if (anyUpgradeErrors)
            {
                dialogMessage.AppendLine(CameraCompanion.Properties.Resources.FirmwareUpgradeService_FailedToUpgradeFirmware);
                foreach (ErrorDialogInfo info in this.failedFirmwareUpgrades.Values)
                {
                    dialogMessage.AppendLine($"{info.ModelName} - {info.SerialNumber}");
                }

                dialogMessage.AppendLine();
            }

            this.viewService.ShowMessageBox(
                dialogMessage.ToString(),
                CameraCompanion.Properties.Resources.FirmwareUpgradeService_FirmwareUpgradeError,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        /// <summary>
        /// Stops recordings on all given devices in parallel; any non-fatal error is logged and
        /// swallowed so the NVR install still proceeds.
        /// </summary>
        private async Task StopRecordingsAsync(IEnumerable<Device> devices)
        {
            try
            {
                await Task.WhenAll(devices.Select(this.recordingController.StopRecordingAsync));
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Error stopping recordings on connected devices for NVR. {ex}.");
            }
        }

        /// <summary>Synchronizes current site with its local version incremented (a forced refresh) so that the updated
        /// firmware information is fetched after the upgrade.</summary>
        private async Task SynchronizeCurrentSiteAsync()
        {
            await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(
                incrementLocalVersion: true,
                CancellationToken.None);
        }

        /// <summary>
        /// Same order as the instance handler but without catching, so an install fault propagates
        /// to each connected device's wait step.
        /// </summary>
        private static async Task UpgradeNvrTaskHandlerAsync(
            Lazy<Task> stopRecordingsTask,
            Lazy<Task> nvrUpgradeTask)
        {
            await stopRecordingsTask.Value;
            await nvrUpgradeTask.Value;
        }
        #endregion
        #endregion

        #region Classes

        /// <summary>
        /// Pairs a device with its running install task so NVR planning can pick the tasks whose
        /// device is affected by a given NVR.
        /// </summary>
        private class UpgradeTask
        {
            public UpgradeTask(Device device, Task upgradeTask)
            {
                this.Device = device;
                this.Task = upgradeTask;
            }

            public Device Device { get; }
            public Task Task { get; }
        }

        /// <summary>
        /// One failure entry for the dialog; ModelName may fall back to the serial or be empty
        /// depending on the handler that created it.
        /// </summary>
        private class ErrorDialogInfo
        {
            public ErrorDialogInfo(string modelName, string serialNumber)
            {
                this.ModelName = modelName;
                this.SerialNumber = serialNumber;
            }

            public string ModelName { get; }
            public string SerialNumber { get; }
        }

        #endregion

        #region Attributes

        private readonly IFirmwareInstaller firmwareInstaller;
        private readonly IBlockingConfigurationOperationService maintenanceOperationService;
        private readonly IDeviceRestarter deviceRestarter;
        private readonly IViewService viewService;
        private readonly IPostFirmwareUpgradeService postFirmwareUpgradeService;
        private readonly INvrRelatedDevicesCacheService nvrRelatedDevicesCacheService;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IRecordingController recordingController;
        private readonly IFirmwareUpgradesRefresher firmwareUpgradesRefresher;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly INvrModelInfoService nvrModelInfoService;

        /// <summary>
        /// Assigned at the start of each UpgradeAsync run and null until the first run; TryAdd
        /// keeps only the first failure recorded per device.
        /// </summary>
        private ConcurrentDictionary<Device, ErrorDialogInfo> failedFirmwareDownloads = null!;
        private ConcurrentDictionary<Device, ErrorDialogInfo> failedFirmwareUpgrades = null!;
        /// <summary>
        /// Initial count of one makes UpgradeAsync runs mutually exclusive.
        /// </summary>
        private readonly SemaphoreSlim upgradeSemaphoreSlim = new SemaphoreSlim(1);

        #endregion
    }
}
