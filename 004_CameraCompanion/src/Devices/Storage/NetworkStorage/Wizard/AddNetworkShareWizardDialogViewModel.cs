using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;
using CameraCompanion.NonCameraDevices;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// Lets the user pick one of the site's recorders, or enter a shared folder, as storage for
    /// the cameras it was opened with. Recorders that cannot be reached are not offered.
    /// </summary>
    internal class AddNetworkShareWizardDialogViewModel : DialogViewModelBase, IAddNetworkShareWizardDialogViewModel
    {
        private readonly INvrService nvrService;
        private readonly ISelectableNvrProvider selectableNvrProvider;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IStreamStorageFactory streamStorageFactory;
        private readonly INetworkShareNameSetting shareNameSetting;

        public AddNetworkShareWizardDialogViewModel(
            AddNetworkShareWizardParams parameters,
            INvrService nvrService,
            ISelectableNvrProvider selectableNvrProvider,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IStreamStorageFactory streamStorageFactory,
            INetworkShareNameSetting shareNameSetting)
        {
            this.nvrService = nvrService;
            this.selectableNvrProvider = selectableNvrProvider;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.streamStorageFactory = streamStorageFactory;
            this.shareNameSetting = shareNameSetting;
            CameraNames = string.Join(", ", parameters.WizardStorageCameras.Select(c => c.CameraName));
            Nvrs = new List<SelectableNvr>();
        }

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
            set => Set(value);
        }

        public string Address
        {
            get => Get<string>();
            set => Set(value);
        }

        public string ShareName
        {
            get => Get<string>();
            set => Set(value);
        }

        public string UserName
        {
            get => Get<string>();
            set => Set(value);
        }

        public string Password
        {
            get => Get<string>();
            set => Set(value);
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

            return new NetworkShareInfo(shareNameSetting.Value, Address?.Trim(), ShareName?.Trim(), UserName, Password);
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
        /// OK needs a recorder, or a shared folder with host and share name.
        /// </summary>
        protected override bool OnOk()
        {
            return IsNetworkShareSelected
                ? !string.IsNullOrWhiteSpace(Address) && !string.IsNullOrWhiteSpace(ShareName)
                : SelectedNvr != null;
        }
    }
}
