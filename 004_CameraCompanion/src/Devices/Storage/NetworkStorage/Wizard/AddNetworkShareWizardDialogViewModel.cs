using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers;
using CameraCompanion.NonCameraDevices;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// Lets the user pick one of the site's recorders, or enter a shared folder, as storage for
    /// the cameras it was opened with. Recorders that cannot be reached are not offered. A shared
    /// folder is set up by stepping through the add-network-share wizard pages; pages the
    /// configuration does not need are passed by, and OK is enabled after the last page.
    /// </summary>
    internal class AddNetworkShareWizardDialogViewModel : DialogViewModelBase, IAddNetworkShareWizardDialogViewModel
    {
        private readonly INvrService nvrService;
        private readonly ISelectableNvrProvider selectableNvrProvider;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IStreamStorageFactory streamStorageFactory;
        private readonly INetworkShareNameSetting shareNameSetting;
        private readonly NetworkShareWizardConfiguration configuration;
        private readonly IWizardPagesProvider wizardPagesProvider;
        private readonly bool someCamerasRequireAcr;
        private IReadOnlyList<IWizardPage> pages;
        private int pageIndex = -1;

        public AddNetworkShareWizardDialogViewModel(
            AddNetworkShareWizardParams parameters,
            INvrService nvrService,
            ISelectableNvrProvider selectableNvrProvider,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IStreamStorageFactory streamStorageFactory,
            INetworkShareNameSetting shareNameSetting,
            IWizardPagesProvider wizardPagesProvider)
        {
            this.nvrService = nvrService;
            this.selectableNvrProvider = selectableNvrProvider;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.streamStorageFactory = streamStorageFactory;
            this.shareNameSetting = shareNameSetting;
            CameraNames = string.Join(", ", parameters.WizardStorageCameras.Select(c => c.CameraName));
            Nvrs = new List<SelectableNvr>();
            configuration = new NetworkShareWizardConfiguration
            {
                WizardCameras = parameters.WizardStorageCameras,
                SitePassword = parameters.Password
            };
            this.wizardPagesProvider = wizardPagesProvider;
            someCamerasRequireAcr = parameters.WizardStorageCameras.Any(c => !c.Camera.DeviceCapabilities.HasNetworkStorageSupport);
            NextCommand = new RelayCommandAsync(NavigateToNextAsync, () => CanNavigateToNext);
            PreviousCommand = new RelayCommandAsync(NavigateToPreviousAsync, () => pageIndex >= 0);
        }

        public RelayCommandAsync NextCommand { get; }

        public RelayCommandAsync PreviousCommand { get; }

        /// <summary>
        /// The wizard page shown, or null while the user chooses between a recorder and a shared folder.
        /// </summary>
        public IWizardPage CurrentPage
        {
            get => Get<IWizardPage>();
            private set
            {
                Set(value);
                OnPageChanged();
            }
        }

        public bool IsChoosingStorage => CurrentPage == null;

        /// <summary>
        /// True after the last wizard page has been passed.
        /// </summary>
        public bool IsWizardFinished
        {
            get => Get<bool>();
            private set => Set(value);
        }

        public bool CanNavigateToNext => !IsWizardFinished && (CurrentPage?.CanNavigateToNext ?? IsNetworkShareSelected);

        public string CameraNames { get; }

        public IReadOnlyList<SelectableNvr> Nvrs
        {
            get => Get<IReadOnlyList<SelectableNvr>>();
            private set => Set(value);
        }

        public SelectableNvr SelectedNvr
        {
            get => Get<SelectableNvr>();
            set => Set(value);
        }

        /// <summary>
        /// True when the user enters a shared folder instead of picking a recorder.
        /// </summary>
        public bool IsNetworkShareSelected
        {
            get => Get<bool>();
            set
            {
                Set(value);
                OnPageChanged();
            }
        }

        public override async Task OnLoadedAsync()
        {
            var nvrs = new List<SelectableNvr>();
            foreach (var device in nvrService.Devices)
            {
                var name = nonCameraDeviceSettingService.TryGetDevice(device.SerialNumber, out var nonCameraDevice) && !string.IsNullOrWhiteSpace(nonCameraDevice.Name)
                    ? nonCameraDevice.Name
                    : device.SerialNumber;
                var nvr = await selectableNvrProvider.TryGetSelectableNvrAsync(device, name, CancellationToken.None);
                if (nvr != null)
                {
                    nvrs.Add(nvr);
                }
            }

            Nvrs = nvrs;
            SelectedNvr = SelectedNvr ?? nvrs.FirstOrDefault();
            IsNetworkShareSelected = !nvrs.Any();
        }

        public SelectableNvr TryGetSelectedNvr()
        {
            return IsNetworkShareSelected ? null : SelectedNvr;
        }

        public NetworkShareInfo GetShareInformation(string serialNumber)
        {
            if (!IsNetworkShareSelected)
            {
                return null;
            }

            // A camera that got its own user on the NAS uses that user; the others use the share's.
            var storageCamera = configuration.StorageCameras?.FirstOrDefault(c => c.SerialNumber == serialNumber);
            return storageCamera?.ShareDeviceInfo ?? configuration.CurrentNetworkShareInfo;
        }

        /// <summary>
        /// A recorder with the disk interface, or a camera without network storage support, gets
        /// stream storage on the recorder; other cameras get the recorder's per-device share.
        /// </summary>
        public void UpdateWizardCamera(IWizardStorageCameraViewModel wizardStorageCamera)
        {
            var camera = wizardStorageCamera.Camera;
            var nvr = TryGetSelectedNvr();
            IStorageInformation storageInformation;
            if (nvr == null)
            {
                storageInformation = new NetworkShareStorageInformation(GetShareInformation(camera.SerialNumber));
            }
            else if (nvr.SupportsDiskCgi || !camera.DeviceCapabilities.HasNetworkStorageSupport)
            {
                storageInformation = streamStorageFactory.Create(nvr, nvr.Name, camera.SerialNumber, null);
            }
            else
            {
                storageInformation = new NvrDeviceStorageInfo(nvr, camera.SerialNumber);
            }

            wizardStorageCamera.SetStorageInformation(storageInformation);
        }

        /// <summary>
        /// OK needs a recorder, or a shared folder the wizard pages have been passed for.
        /// </summary>
        protected override bool OnOk()
        {
            return IsNetworkShareSelected
                ? IsWizardFinished && configuration.CurrentNetworkShareInfo != null
                : SelectedNvr != null;
        }

        /// <summary>
        /// OK on the last wizard page moves on from it first, so the page adds its result.
        /// </summary>
        protected override async Task<bool> OnOkAsync()
        {
            if (IsNetworkShareSelected && !IsWizardFinished && CurrentPage != null && CurrentPage == pages.LastOrDefault(p => !p.IsSkipped))
            {
                await NavigateToNextAsync();
            }

            return OnOk();
        }

        /// <summary>
        /// Lets the page add its result, then shows the next page the configuration needs.
        /// </summary>
        public async Task NavigateToNextAsync()
        {
            if (!CanNavigateToNext)
            {
                return;
            }

            var page = CurrentPage;
            if (page != null)
            {
                if (!await page.OnNavigatingToNextAsync() || page != CurrentPage)
                {
                    return;
                }

                page.AppendConfigurationResult(configuration);
            }

            // The pages are made when the user first moves on from the storage choice.
            pages = pages ?? wizardPagesProvider.GetPages(NavigateToNextAsync, OnPageChanged, someCamerasRequireAcr);

            for (var index = pageIndex + 1; index < pages.Count; index++)
            {
                await pages[index].ApplyConfigurationResultAsync(configuration);
                if (!pages[index].IsSkipped)
                {
                    pageIndex = index;
                    CurrentPage = pages[index];
                    pages[index].OnLoaded();
                    return;
                }
            }

            IsWizardFinished = true;
            OnPageChanged();
        }

        public async Task NavigateToPreviousAsync()
        {
            CurrentPage?.Cancel();
            IsWizardFinished = false;
            for (var index = pageIndex - 1; index >= 0; index--)
            {
                if (!pages[index].IsSkipped)
                {
                    pageIndex = index;
                    await pages[index].ApplyConfigurationResultAsync(configuration, navigatesToPrevious: true);
                    CurrentPage = pages[index];
                    return;
                }
            }

            pageIndex = -1;
            CurrentPage = null;
        }

        private void OnPageChanged()
        {
            OnPropertyChanged(nameof(IsChoosingStorage));
            OnPropertyChanged(nameof(CanNavigateToNext));
        }
    }
}
