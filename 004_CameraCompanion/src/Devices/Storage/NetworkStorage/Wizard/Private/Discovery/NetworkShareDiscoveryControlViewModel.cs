using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Properties;
using Common.Help;
using Common.OS;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery
{
    /// <summary>
    /// Takes the address of the storage device (or manual entry of the whole share) and finds out
    /// whether the device is a NAS that can be configured automatically.
    /// </summary>
    internal class NetworkShareDiscoveryControlViewModel : NetworkShareWizardPage, INetworkShareDiscoveryControlViewModel
    {
        private readonly NetworkShareDiscoveryParameters parameters;
        private readonly INasService nasService;
        private readonly IShell shell;
        private CancellationTokenSource cancellationSource;
        private bool isOneClickNas;

        public NetworkShareDiscoveryControlViewModel(NetworkShareDiscoveryParameters parameters, INasService nasService, IShell shell)
        {
            this.parameters = parameters;
            this.nasService = nasService;
            this.shell = shell;
            NavigateCommand = new RelayCommandAsync(parameters.NavigateTriggeredAction);
        }

        public RelayCommandAsync NavigateCommand { get; }

        /// <summary>
        /// Cameras without network storage support can store only on a recorder.
        /// </summary>
        public bool SomeCamerasRequireAcr => parameters.SomeCamerasRequireAcr;

        public string Address
        {
            get => Get<string>();
            set { Set(value); parameters.DeviceFoundAction(); }
        }

        public bool IsEnteringManually
        {
            get => Get<bool>();
            set { Set(value); parameters.DeviceFoundAction(); }
        }

        public bool IsSearching
        {
            get => Get<bool>();
            private set { Set(value); parameters.DeviceFoundAction(); }
        }

        public string StatusText
        {
            get => Get<string>();
            private set => Set(value);
        }

        public override HelpId HelpId => HelpId.NetworkShareDiscoveryDialog;

        public override bool CanNavigateToNext => !IsSearching && (IsEnteringManually || !string.IsNullOrWhiteSpace(Address));

        public override void Cancel() => cancellationSource?.Cancel();

        public override async Task<bool> OnNavigatingToNextAsync()
        {
            if (IsEnteringManually)
            {
                return true;
            }

            IsSearching = true;
            StatusText = Resources.NetworkShareDiscovery_Searching;
            try
            {
                cancellationSource = new CancellationTokenSource();
                isOneClickNas = await nasService.IsAutoConfigurableNasAsync(Address.Trim(), cancellationSource.Token);
                StatusText = null;
                return true;
            }
            catch (System.OperationCanceledException)
            {
                StatusText = null;
                return false;
            }
            catch (System.Exception e) when (e.IsNotFatal())
            {
                StatusText = Resources.NetworkShareDiscovery_SearchFailed;
                return false;
            }
            finally
            {
                IsSearching = false;
            }
        }

        public override void OnLoaded()
        {
            StatusText = null;
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            return TaskBuilder.FromIsCompleted();
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            configuration.IsEnteringManually = IsEnteringManually;
            configuration.IsOneClickNasInstallation = !IsEnteringManually && isOneClickNas;
            if (IsEnteringManually)
            {
                return;
            }

            var device = new NetworkStorageDeviceViewModel(hasWebInterface: true, device: new NetworkShareDevice(null, Address.Trim(), null), shell: shell);
            configuration.Device = device;
            configuration.CurrentNetworkShareAdminPageAddress = device.AdminPageAddress;
        }
    }
}
