/*
 * Drives the SD card storage page for one device. The constructor keeps only the SD card entries
 * of the given storage configurations, lets the assignment service spread cameras with the same
 * serial number over the cards, seeds the association manager from the result and builds one child
 * view model per card. The association manager is the shared state: its AssociationsChanged event
 * and each card's slot collection changes make this view model re-raise all properties, so
 * computed values such as IsConfigurationOk refresh. FinishStorageConfiguration reads the current
 * associations back, stamps the maximum age, asks for confirmation and then starts the apply work
 * under a progress dialog.
 */
using System;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Axis.Core.Contracts;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    internal partial class SDCardStorageControlViewModel : ViewModelBase, ISDCardStorageControlViewModel
    {
        private readonly IChangeSDCardStorageService changeSDCardStorageService;
        private readonly ICameraToDiskAssociationsManager cameraToDiskAssociationsManager;
        private readonly ISDCardAssignmentService sdCardAssignmentService;
        private readonly ISDCardConfirmService sdCardConfirmService;
        private readonly ISdCardControlViewModelFactory sdCardControlViewModelFactory;
        private readonly ICommand troubleshootingCommand;
        private readonly IReadOnlyList<Camera> camerasSameSerial;
        private readonly LocalDeviceStorage localDeviceStorage;
        private readonly int numberOfSdCards;
        private readonly Func<int?> getMaxNumberOfDays;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly ICleanUpStorageConfigurationService cleanUpStorageConfigurationService;
        private readonly IProgressService progressService;
        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;
        private readonly IWizardCameraFactory wizardCameraFactory;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly IDeviceInfoCache deviceInfoCache;

        /// <summary>
        /// Per-card camera cap passed to the assignment service: two cameras per card when there
        /// are several cards, and in effect no cap when there is one.
        /// </summary>
        const int MaximumCamerasOnCardForMultipleSdCards = 2;
        const int MaximumCamerasOnCardForSingleSdCards = int.MaxValue;

        public SDCardStorageControlViewModel(
            StorageControlParameters storageControlParameters,
            ICameraService cameraService,
            IChangeSDCardStorageService changeSDCardStorageService,
            ICameraToDiskAssociationsManager cameraToDiskAssociationsManager,
            ISDCardAssignmentService sdCardAssignmentService,
            ISDCardConfirmService sdCardConfirmService,
            ISdCardControlViewModelFactory sdCardControlViewModelFactory,
            IRecordedVideoProviderService recordedVideoProviderService,
            ICleanUpStorageConfigurationService cleanUpStorageConfigurationService,
            IProgressService progressService,
            IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation,
            IWizardCameraFactory wizardCameraFactory,
            IDeviceCapabilitiesCache deviceCapabilitiesCache,
            IDeviceInfoCache deviceInfoCache)
        {
            // The three calls at the end must keep their order: assignment fills the camera lists,
            // association seeding reads them, and the child view models are created from the same
            // lists.
            Parameter.RequiresNotNull(storageControlParameters);
            Parameter.RequiresNotNull(storageControlParameters.Camera);

            this.changeSDCardStorageService = changeSDCardStorageService;
            this.cameraToDiskAssociationsManager = cameraToDiskAssociationsManager;
            this.sdCardAssignmentService = sdCardAssignmentService;
            this.sdCardConfirmService = sdCardConfirmService;
            this.sdCardControlViewModelFactory = sdCardControlViewModelFactory;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.cleanUpStorageConfigurationService = cleanUpStorageConfigurationService;
            this.progressService = progressService;
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
            this.wizardCameraFactory = wizardCameraFactory;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
            this.deviceInfoCache = deviceInfoCache;

            // Stays null unless the current storage is a LocalDeviceStorage, which is what
            // IsStorageUsed reports.
            localDeviceStorage = storageControlParameters.CurrentStorage as LocalDeviceStorage;
            // Every camera in the camera service that shares the given camera's serial number;
            // later lookups of cameras and the serial number go through this list.
            camerasSameSerial = cameraService.Cameras
                .Where(c => c.SerialNumber == storageControlParameters.Camera.SerialNumber).ToList();

            // Gives the property a non-null empty list until InitializeSDCardControlViewModels
            // replaces it at the end of the constructor.
            SDCardControlViewModels = new List<ISDCardControlViewModel>();
            troubleshootingCommand = new RelayCommand(storageControlParameters.OpenStorageTroubleshooting);

            // Keeps only SD card entries, so numberOfSdCards counts cards and not other storage.
            var storageConfigurations = storageControlParameters.StorageConfigurations
                .Where(c => c.Key.IsSDCard)
                .ToDictionary(k => k.Key, v => v.Value);

            numberOfSdCards = storageConfigurations.Count;
            getMaxNumberOfDays = storageControlParameters.GetMaxNumberOfDays;

            UpdateStorageConfigurationsIfEmpty(storageConfigurations);
            InitializeAssociationService(storageConfigurations);
            InitializeSDCardControlViewModels(storageConfigurations);
        }

        public IReadOnlyList<ISDCardControlViewModel> SDCardControlViewModels
        {
            get => Get<IReadOnlyList<ISDCardControlViewModel>>();
            private set => Set(value);
        }

        /// <summary>
        /// False with zero or one card. With two or more, it is true if any card that can be
        /// repaired automatically holds more than two cameras; for example, two cards, one
        /// repairable with three cameras, gives true.
        /// </summary>
        public bool ShouldDisplayInfoMessage
            => numberOfSdCards <= 1 ? false : SDCardControlViewModels.Any(vm => vm.StorageConfiguration.CanBeRepairedAutomatically() && vm.HasMoreThanTwoCameras);
        public string DisplayText => Resources.CameraConfiguration_StorageSD;

        public bool IsSDCardEncryptionAllowed
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// OK only when there is at least one card and no unrepairable card is in use.
        /// </summary>
        public bool IsConfigurationOk => SDCardControlViewModels.Any() && !HasUnrepairableUsedStorage();

        /// <summary>
        /// Returns false if the user declines the confirmation; otherwise it returns true as soon
        /// as the apply task has been handed to the progress dialog, without waiting for that task
        /// to finish.
        /// </summary>
        public bool FinishStorageConfiguration()
        {
            var storageConfigs = GetSDCardStorageConfigurations();
            // The maximum number of days is read at finish time, so later changes are picked up; a
            // null value is written to every configuration as it is.
            UpdateMaxAge(storageConfigs, getMaxNumberOfDays.Invoke());

            if (!sdCardConfirmService.ConfirmConfiguration(storageConfigs, numberOfSdCards, SDCardControlViewModels))
            {
                return false;
            }

            progressService
                .ShowProgressDialogAsync(ChangeToSDStorageAsync(storageConfigs), Resources.StorageConfiguration_Configuring, Resources.NetworkShareAutoConfig_Configuring)
                .FailOnFaulted();

            return true;
        }

        public bool IsStorageUsed() => localDeviceStorage != null;

        public override void OnLoaded()
        {
            // Only the association subscription is made here; slot subscriptions are made when
            // each child is created in the constructor, so loading again re-subscribes only to
            // association changes.
            cameraToDiskAssociationsManager.AssociationsChanged += HandleAssociationsChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            cameraToDiskAssociationsManager.AssociationsChanged -= HandleAssociationsChanged;

            foreach (ISDCardControlViewModel vm in SDCardControlViewModels)
            {
                vm.SDCardSlots.CollectionChanged -= SDCardSlotsOnCollectionChanged;
            }
        }

        /// <summary>
        /// Applies the page to the first camera with the serial number, so it requires that list to
        /// be non-empty. If the stored recorded-video-provider value differs from the camera's own
        /// serial number, the old provider's stream storage is cleaned up first. Then
        /// stream-profile action rules are installed for a wizard camera built from this one, and
        /// the mapping is pointed back at the camera. The SD card configuration, with the
        /// encryption flag, is applied last, with no cancellation.
        /// </summary>
        private async Task ChangeToSDStorageAsync(IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations)
        {
            var activeCamera = camerasSameSerial.First();
            var oldRvp = recordedVideoProviderService.Get(activeCamera.SerialNumber);
            var hasChangedDevice = oldRvp != activeCamera.SerialNumber;
            if (hasChangedDevice)
            {
                var wizardCamera = await CreateWizardCameraAsync(activeCamera);
                await cleanUpStorageConfigurationService.CleanUpStreamStorageAsync(activeCamera, oldRvp, System.Threading.CancellationToken.None);
                await streamProfileActionRuleInstallation.InstallAsync(new[] { wizardCamera.ToInstallCamera() }, System.Threading.CancellationToken.None);
                recordedVideoProviderService.AddOrUpdate(activeCamera.SerialNumber, activeCamera.SerialNumber);
            }

            // This runs whether or not the provider changed; the branch above only prepares the
            // device before this call.
            await changeSDCardStorageService.ChangeConfigurationAsync(activeCamera, IsSDCardEncryptionAllowed, storageConfigurations, System.Threading.CancellationToken.None);
        }

        private static void UpdateMaxAge(IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations, int? maxNumberOfDays)
        {
            foreach (StorageConfiguration storageConfiguration in storageConfigurations.Keys)
            {
                storageConfiguration.CleanUpMaxAgeForDisk = maxNumberOfDays;
            }
        }
        
        /// <summary>
        /// Built from the current child view models and the current associations, not from the
        /// lists passed to the constructor, so reassignments made on the page are included.
        /// </summary>
        private IDictionary<StorageConfiguration, IList<Camera>> GetSDCardStorageConfigurations()
        {
            return SDCardControlViewModels
                .ToDictionary(vm => vm.StorageConfiguration
                    , vm => ToCameras(cameraToDiskAssociationsManager.GetAssociatedCameraIds(vm.StorageConfiguration.DiskId)));
        }

        private IList<Camera> ToCameras(IReadOnlyCollection<CameraId> cameraIds)
        {
            // An id that matches no camera with the serial number becomes a null entry, so the
            // list keeps the same count as the ids.
            return cameraIds.Select(c => camerasSameSerial.FirstOrDefault(c2 => c2.Id == c)).ToList();
        }

        private bool HasUnrepairableUsedStorage()
        {
            // Returns true at the first card that cannot be repaired automatically and still has a
            // camera associated; a card that cannot be repaired but has no cameras does not count.
            foreach (var storageConfiguration in SDCardControlViewModels.Select(sdCardControlViewModel => sdCardControlViewModel.StorageConfiguration).Where(storageConfiguration => !storageConfiguration.CanBeRepairedAutomatically()))
            {
                IReadOnlyCollection<CameraId> cameraIdsUsingStorage = cameraToDiskAssociationsManager.GetAssociatedCameraIds(storageConfiguration.DiskId);
                if (cameraIdsUsingStorage.Any()) return true;
            }
            return false;
        }

        private void HandleAssociationsChanged(object sender, EventArgs e)
        {
            // All properties are re-raised because IsConfigurationOk and ShouldDisplayInfoMessage
            // are computed from the associations and have no change notification of their own.
            NotifyAllPropertiesChanged();
        }

        private void InitializeSDCardControlViewModels(IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations)
        {
            SDCardControlViewModels = storageConfigurations
                .Select((c => CreateSdCardControlViewModel(c.Key, c.Value)))
                .ToList();

            // Computed once here. Encryption is allowed only when every card can be encrypted, and
            // All returns true when there are no cards.
            IsSDCardEncryptionAllowed = SDCardControlViewModels.All(sdCard => sdCard.CanBeEncrypted);
        }

        private ISDCardControlViewModel CreateSdCardControlViewModel(StorageConfiguration storageConfiguration, IEnumerable<Camera> associatedCameras)
        {
            // Null when no camera shares the serial number; the same serial number is passed to
            // every card's view model.
            string serialNumber = camerasSameSerial.Select(c => c.SerialNumber).FirstOrDefault();
            var vm = sdCardControlViewModelFactory.Create(serialNumber, storageConfiguration, associatedCameras, troubleshootingCommand, numberOfSdCards);
            vm.SDCardSlots.CollectionChanged += SDCardSlotsOnCollectionChanged;

            return vm;
        }

        private void SDCardSlotsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            NotifyAllPropertiesChanged();
        }

        private void InitializeAssociationService(IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations)
        {
            // Cleared first so that only this page's camera-to-disk pairs exist; entries without a
            // disk id are skipped and get no associations.
            cameraToDiskAssociationsManager.Clear();

            foreach (KeyValuePair<StorageConfiguration, IList<Camera>> entry
                in storageConfigurations.Where(entry => entry.Key.DiskId != null))
            {
                foreach (Camera camera in entry.Value)
                {
                    cameraToDiskAssociationsManager.Associate(camera.Id, entry.Key.DiskId);
                }
            }
        }

        private void UpdateStorageConfigurationsIfEmpty(IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations)
        {
            // The assignment runs whenever there is at least one card entry, even if its camera
            // lists are empty. Because only SD entries remain, the count equals numberOfSdCards:
            // three cards give a cap of two cameras each, and one card gives no cap.
            if (storageConfigurations.Values.Any())
            {
                var maxCamerasOnCard = storageConfigurations.Count(c => c.Key.IsSDCard) > 1
                    ? MaximumCamerasOnCardForMultipleSdCards
                    : MaximumCamerasOnCardForSingleSdCards;
                sdCardAssignmentService.AssignSDCards(storageConfigurations, camerasSameSerial, maxCamerasOnCard);
            }
        }

        /// <summary>
        /// Fetches the capabilities by serial number and the device info by device, then fills the
        /// port, view and video-source counts from the device info and marks the product type as
        /// camera.
        /// </summary>
        private async Task<WizardCamera> CreateWizardCameraAsync(Camera camera)
        {
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);
            return wizardCameraFactory.Create(camera, "model", deviceInfo.IsMultiplePortDevice,
                deviceInfo.IsMultipleViewDevice, deviceInfo.VideoSourceCount, "firmware", string.Empty, deviceCapabilities,
                Devices.ProductInfo.ProductType.Camera);
        }
    }
}
