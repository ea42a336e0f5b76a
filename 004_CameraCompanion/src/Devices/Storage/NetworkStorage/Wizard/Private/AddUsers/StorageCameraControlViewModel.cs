using System;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers
{
    /// <summary>
    /// A camera row of the add-storage-user page. A valid user name counts as Ok; the share
    /// information carries that user with the given password.
    /// </summary>
    internal class StorageCameraControlViewModel : ViewModelBase, IStorageCameraControlViewModel
    {
        private static readonly AutoNetworkStorageUserNameValidator UserNameValidator = new AutoNetworkStorageUserNameValidator();
        private readonly NetworkShareInfo share;
        private readonly string password;
        private readonly Action userNameChangedAction;

        public StorageCameraControlViewModel(string serialNumber, string cameraName, NetworkShareInfo share, string password, Action userNameChangedAction)
        {
            SerialNumber = serialNumber;
            CameraName = cameraName;
            this.share = share;
            this.password = password;
            this.userNameChangedAction = userNameChangedAction;
            UserName = serialNumber;
        }

        public string SerialNumber { get; }

        public string CameraName { get; }

        public string UserName
        {
            get => Get<string>();
            set
            {
                Set(value);
                userNameChangedAction?.Invoke();
            }
        }

        public NetworkShareInfo ShareDeviceInfo => new NetworkShareInfo(share?.NiceName, share?.Address, share?.Path, UserName, password);

        public NetworkShareStatus ShareTestStatus => UserNameValidator.Validate(UserName) ? NetworkShareStatus.Ok : NetworkShareStatus.Default;
    }
}
