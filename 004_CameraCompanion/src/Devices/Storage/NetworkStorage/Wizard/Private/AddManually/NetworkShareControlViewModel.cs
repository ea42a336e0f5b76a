using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using Common.Help;
using Common.OS;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddManually
{
    /// <summary>
    /// Shown only when the user chose to enter the share manually: the share needs a host and a
    /// share name; the credentials may be empty.
    /// </summary>
    internal class NetworkShareControlViewModel : NetworkShareWizardPage, INetworkShareControlViewModel
    {
        private readonly INetworkShareNameSetting shareNameSetting;
        private readonly IShell shell;

        public NetworkShareControlViewModel(INetworkShareNameSetting shareNameSetting, IShell shell)
        {
            this.shareNameSetting = shareNameSetting;
            this.shell = shell;
        }

        public string Address
        {
            get => Get<string>();
            set { Set(value); OnPropertyChanged(nameof(CanNavigateToNext)); }
        }

        public string ShareName
        {
            get => Get<string>();
            set { Set(value); OnPropertyChanged(nameof(CanNavigateToNext)); }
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

        public override HelpId HelpId => HelpId.NetworkShareDialog;

        public override bool CanNavigateToNext => !string.IsNullOrWhiteSpace(Address) && !string.IsNullOrWhiteSpace(ShareName);

        public override void Cancel()
        {
        }

        public override Task<bool> OnNavigatingToNextAsync() => Task.FromResult(true);

        public override void OnLoaded()
        {
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            IsSkipped = !configuration.IsEnteringManually;
            return Task.FromResult(true);
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            if (IsSkipped)
            {
                return;
            }

            var address = Address.Trim();
            configuration.Device = new NetworkStorageDeviceViewModel(hasWebInterface: false, device: new NetworkShareDevice(null, address, null), shell: shell);
            configuration.DiscoveryUserName = UserName;
            configuration.DiscoveryPassword = Password;
            configuration.CurrentNetworkShareInfo = new NetworkShareInfo(shareNameSetting.Value, address, ShareName.Trim(), UserName, Password);
        }
    }
}
