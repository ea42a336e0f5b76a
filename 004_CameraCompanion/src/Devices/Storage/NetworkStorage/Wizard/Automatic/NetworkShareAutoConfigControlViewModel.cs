using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic
{
    /// <summary>
    /// Shown only for a NAS that is configured automatically: checks the NAS with the credentials
    /// given earlier once the page is shown, and moves on by itself when the NAS accepts them.
    /// </summary>
    internal class NetworkShareAutoConfigControlViewModel : NetworkShareWizardPage, INetworkShareAutoConfigControlViewModel
    {
        private readonly Func<Task> navigateTriggeredAction;
        private readonly Action statusChangedAction;
        private readonly INasService nasService;
        private CancellationTokenSource cancellationSource;
        private NasCommunicationResult result;
        private NetworkCredential credentials;
        private string host;

        public NetworkShareAutoConfigControlViewModel(Func<Task> navigateTriggeredAction, Action statusChangedAction, INasService nasService)
        {
            this.navigateTriggeredAction = navigateTriggeredAction;
            this.statusChangedAction = statusChangedAction;
            this.nasService = nasService;
        }

        public NasAutomaticConfigurationStatus Status
        {
            get => Get<NasAutomaticConfigurationStatus>();
            private set
            {
                Set(value);
                OnPropertyChanged(nameof(StatusText));
                OnPropertyChanged(nameof(CanNavigateToNext));
                statusChangedAction();
            }
        }

        public string StatusText
        {
            get
            {
                switch (Status)
                {
                    case NasAutomaticConfigurationStatus.Unknown:
                        return Resources.NetworkShareAutoConfig_CheckingCompatibility;
                    case NasAutomaticConfigurationStatus.AuthenticationError:
                        return Resources.NetworkShareAutoConfig_AuthenticationError;
                    case NasAutomaticConfigurationStatus.CommunicationError:
                        return Resources.NetworkShareAutoConfig_CommunicationError;
                    default:
                        return string.Empty;
                }
            }
        }

        public override HelpId HelpId => HelpId.NetworkShareAutoControl;

        public override bool CanNavigateToNext => Status == NasAutomaticConfigurationStatus.Ok;

        public override void Cancel() => cancellationSource?.Cancel();

        public override Task<bool> OnNavigatingToNextAsync() => Task.FromResult(CanNavigateToNext);

        public override void OnLoaded()
        {
            CheckNasAsync().FailOnFaulted();
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            IsSkipped = !configuration.IsOneClickNasInstallation;
            credentials = new NetworkCredential(configuration.DiscoveryUserName, configuration.DiscoveryPassword);
            host = configuration.Device?.Address;
            return Task.FromResult(true);
        }

        private async Task CheckNasAsync()
        {
            Status = NasAutomaticConfigurationStatus.Unknown;
            cancellationSource = new CancellationTokenSource();
            result = await nasService.ValidateCredentialsAsync(credentials, host, cancellationSource.Token);
            Status = result == NasCommunicationResult.Ok
                ? NasAutomaticConfigurationStatus.Ok
                : result == NasCommunicationResult.AuthenticationError
                    ? NasAutomaticConfigurationStatus.AuthenticationError
                    : NasAutomaticConfigurationStatus.CommunicationError;
            if (Status == NasAutomaticConfigurationStatus.Ok)
            {
                await navigateTriggeredAction();
            }
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            if (!IsSkipped)
            {
                configuration.ConfigureNasResult = new ConfigureNasResult(result);
            }
        }
    }
}
