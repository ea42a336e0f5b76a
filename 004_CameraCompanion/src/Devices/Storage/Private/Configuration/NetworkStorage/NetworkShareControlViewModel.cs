/*
 * Backs the network share option in the storage configuration view. The constructor picks the
 * first network-share entry from the given configurations and stores the services and callbacks.
 * Every read-only property is derived from that single StorageConfiguration. The connect dialog is
 * the only thing that replaces it, and afterwards it runs the completion callback and raises
 * change notifications for all properties so bindings re-read them. FinishStorageConfiguration
 * applies the chosen share to the camera without waiting, unless the recorded video provider
 * service reports an identifier other than the camera's serial number.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.Core.Extensions;
using Axis.UI.Mvvm;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Recordings.RecordedVideoProvider;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal class NetworkShareControlViewModel : ViewModelBase, INetworkShareControlViewModel
    {
        private readonly INvrIdentifier nvrIdentifier;
        private readonly IChangeNetworkStorageService changeNetworkStorageService;
        private readonly INvrWizardDialogService setNvrWizardService;
        private readonly INetworkShareWebLinkService networkShareWebLinkService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly Camera camera;
        /// <summary>
        /// Invoked after every connect dialog, including one that returned no configuration.
        /// </summary>
        private readonly System.Action configurationCompleted;
        private readonly IStorage currentStorage;
        /// <summary>
        /// Read only when configuration is finished, so the retention days in effect at that moment
        /// are used.
        /// </summary>
        private readonly System.Func<int?> getMaxNumberOfDays;
        private readonly IProgressService progressService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        public NetworkShareControlViewModel(StorageControlParameters storageControlParameters, INvrIdentifier nvrIdentifier, IChangeNetworkStorageService changeNetworkStorageService,
            INvrWizardDialogService setNvrWizardService, INetworkShareWebLinkService networkShareWebLinkService,
            IRecordedVideoProviderService recordedVideoProviderService, IProgressService progressService, IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.nvrIdentifier = nvrIdentifier;
            this.changeNetworkStorageService = changeNetworkStorageService;
            this.setNvrWizardService = setNvrWizardService;
            this.networkShareWebLinkService = networkShareWebLinkService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.progressService = progressService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            // Null when no entry is a network share; the properties below check for that case.
            StorageConfiguration = storageControlParameters.StorageConfigurations.Keys
                .FirstOrDefault(k => k.IsNetworkShare);
            getMaxNumberOfDays = storageControlParameters.GetMaxNumberOfDays;
            ConnectNetworkShareCommand = new RelayCommandAsync(OpenConnectNetworkShareDialogAsync);
            camera = storageControlParameters.Camera;
            configurationCompleted = storageControlParameters.ConfigurationCompleted;
            currentStorage = storageControlParameters.CurrentStorage;
            CompanionRecorderWebLinkCommand = new RelayCommandAsync(OpenWebLinkAsync);
            TroubleshootingCommand = new RelayCommand(storageControlParameters.OpenStorageTroubleshooting);
        }

        public IAsyncCommand ConnectNetworkShareCommand { get; }
        public ICommand TroubleshootingCommand { get;  }
        public ICommand CompanionRecorderWebLinkCommand { get; }
        public StorageConfiguration StorageConfiguration { get; private set; }

        public string StatusText
        {
            get
            {
                // No network-share entry exists, or the dialog has not supplied one.
                if (StorageConfiguration== null)
                {
                    return Properties.Resources.StorageDialogViewModel_StatusDiskNotAvailable;
                }

                // Share details are known but no disk exists yet, so the share is reported as
                // ready to install rather than given a disk status.
                if (StorageConfiguration.Disk == null && StorageConfiguration.NetworkShareInfo != null)
                {
                    return Properties.Resources.StorageDialogViewModel_OkToInstall;
                }

                return StorageStatusTextConverter.GetStatusText(StorageConfiguration);
            }
        }

        /// <summary>
        /// Any text other than the disk-OK status, including "not available" and "OK to install",
        /// is shown as a link.
        /// </summary>
        public bool ShowStatusAsLink => StatusText != Properties.Resources.StorageDialogViewModel_DiskStatusOk;

        public string UserName
        {
            get
            {
                if (StorageConfiguration != null)
                {
                    // The configured share's user name takes precedence; NetworkShareInfo is the
                    // fallback, then an empty string.
                    if (StorageConfiguration.NetworkShare != null)
                    {
                        return StorageConfiguration.NetworkShare.UserName;
                    }

                    return StorageConfiguration.NetworkShareInfo?.UserName ?? string.Empty;
                }

                return string.Empty;
            }
        }

        public string StorageSize
        {
            get
            {
                // Size is shown only for an existing disk whose status is Ok.
                if (StorageConfiguration?.Disk == null || StorageConfiguration.Disk.Status != DiskStatus.Ok)
                {
                    return string.Empty;
                }

                return FormatNetworkShareStorageText();
            }
        }

        public string Path => StorageConfiguration?.Path;
        public string DisplayText => Properties.Resources.CameraConfiguration_StorageNetworkShare;
        public static StorageType StorageType => StorageType.NetworkShare;

        public bool IsPritaRo
        {
            get
            {
                // With a configured share and a camera, only the recorder-path check decides the
                // result.
                if (StorageConfiguration != null && StorageConfiguration.IsNetworkShare && StorageConfiguration.NetworkShare != null && camera != null)
                {
                    return nvrIdentifier.IsCompanionRecorderPath(StorageConfiguration.NetworkShare, camera.SerialNumber);
                }

                else if (recordedVideoProviderService.Get(camera?.SerialNumber) != camera?.SerialNumber)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsNetworkShareInformationAvailable
        {
            get
            {
                if (StorageConfiguration == null)
                {
                    return false;
                }

                if (StorageConfiguration.Disk == null)
                {
                    // Without a disk, share details alone count as available.
                    return StorageConfiguration.NetworkShareInfo != null;
                }

                // Any disk status except NotAvailable counts, for example Ok or an error status.
                return !(StorageConfiguration.Disk.Status == DiskStatus.NotAvailable);
            }
        }

        /// <summary>
        /// Hidden when the share belongs to a recorder (IsPritaRo), even if share details exist.
        /// </summary>
        public bool IsNetworkShare => IsNetworkShareInformationAvailable && !IsPritaRo;

        public bool IsConfigurationOk
        {
            get
            {
                var isConfigurationOk = StorageConfiguration?.NetworkShareInfo != null;

                // Valid when share details exist or the configuration reports it can be repaired
                // automatically. A null configuration is never valid.
                return StorageConfiguration != null && (isConfigurationOk || StorageConfiguration.CanBeRepairedAutomatically());
            }
        }

        public bool FinishStorageConfiguration()
        {
            // When another provider supplies this camera's recordings, nothing is changed here.
            if (recordedVideoProviderService.Get(camera.SerialNumber) != camera.SerialNumber)
            {
                return true;
            }

            if (StorageConfiguration != null)
            {
                // Captured just before applying, so the retention value entered last is used.
                StorageConfiguration.CleanUpMaxAgeForDisk = getMaxNumberOfDays.Invoke();

                // The task is not awaited, so the method returns before the camera has been
                // reconfigured.
                changeNetworkStorageService.ConfigureNewNetworkShareAsync(camera, StorageConfiguration, System.Threading.CancellationToken.None)
                    .FailOnFaulted();
            }

            // Every path returns true.
            return true;
        }

        public bool IsStorageUsed()
        {
            return currentStorage is NetworkDeviceStorage;
        }
        
        private async Task OpenConnectNetworkShareDialogAsync()
        {
            // The progress dialog is shown while the wizard task runs. Its result is the new
            // configuration, or null.
            var result = await progressService.ShowProgressDialogAsync(this.setNvrWizardService.OpenAddNvrDialogAsync(this.camera),
                Properties.Resources.StorageConfiguration_Configuring,
                Properties.Resources.NetworkShareAutoConfig_Configuring);

            // A null result keeps the previous configuration.
            if (result != null)
            {
                StorageConfiguration = result;
            }

            this.configurationCompleted();
            // Every derived property depends on StorageConfiguration, so all of them are announced
            // at once.
            this.NotifyAllPropertiesChanged();
        }

        private string FormatNetworkShareStorageText()
        {
            // The total size is divided by 1,000,000 before formatting; for example, a TotalSize
            // of 2,500,000,000 is passed as 2500.
            return StorageStatusTextConverter.FormatStorageSize(StorageConfiguration.Disk.TotalSize / 1000000);
        }

        private async Task OpenWebLinkAsync()
        {
            // With no share configured, the page of the recorder that provides the camera's
            // recordings opens.
            if (StorageConfiguration?.NetworkShare?.Address == null)
            {
                // The provider identifier reported for the camera's serial number selects which
                // device's connection info is fetched.
                var nvrConnectionInfo = await deviceConnectionInfoCache.GetAsync(recordedVideoProviderService.Get(camera.SerialNumber));
                await networkShareWebLinkService.OpenNvrWebLinkAsync(this, nvrConnectionInfo);
                return;
            }

            // When a share address is known, it is opened directly.
            await networkShareWebLinkService.OpenWebLinkAsync(this, StorageConfiguration.NetworkShare.Address);
        }
    }
}
