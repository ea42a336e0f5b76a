using System.Windows;
using System.Windows.Media;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.Private
{
    /// <summary>
    /// One camera row on the wizard storage page; the storage shown is the one set on the wizard
    /// camera, so a change here is what the wizard installs.
    /// </summary>
    internal class WizardStorageCameraViewModel : SelectableItemViewModelBase, IWizardStorageCameraViewModel
    {
        public WizardStorageCameraViewModel(WizardCamera camera)
        {
            Camera = camera;
        }

        public WizardCamera Camera { get; }

        public string CameraName => Camera.Name;

        public string StoragePresentationText => Camera.StorageInformation?.StoragePresentationText;

        public string UserName => NetworkShareInfo?.UserName;

        public Visibility RemoveButtonVisibility => HasValidNetworkStorage ? Visibility.Visible : Visibility.Collapsed;

        public bool IsNetworkShareToolTipVisible => NetworkShareInfo != null;

        public NetworkShareInfo NetworkShareInfo
        {
            get => Get<NetworkShareInfo>();
            set => Set(value);
        }

        /// <summary>
        /// No snapshot is taken on this page.
        /// </summary>
        public ImageSource Snapshot => null;

        public bool HasValidNetworkStorage => Camera.StorageInformation is InheritNetworkShareStorageInformation || NetworkShareInfo != null;

        public void SetStorageInformation(IStorageInformation information)
        {
            Camera.StorageInformation = information;
            if (information is UnconfiguredStorageInformation)
            {
                NetworkShareInfo = null;
            }

            NotifyAllPropertiesChanged();
        }
    }
}
