using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials
{
    /// <summary>
    /// Asks for the credentials of the storage device and lists its shares with them. The page made
    /// for a NAS administrator is shown only for a NAS that is configured automatically, the other
    /// only for other devices; neither is shown when the share is entered manually.
    /// </summary>
    internal class ShareCredentialsControlViewModel : NetworkShareWizardPage, IShareCredentialsControlViewModel
    {
        private readonly bool isNasAdministrator;
        private readonly IListSharesClient listSharesClient;
        private string address;
        private IEnumerable<string> shareNames;

        public ShareCredentialsControlViewModel(bool isNasAdministrator, IListSharesClient listSharesClient)
        {
            this.isNasAdministrator = isNasAdministrator;
            this.listSharesClient = listSharesClient;
        }

        public bool IsNasAdministrator => isNasAdministrator;

        public string UserName
        {
            get => Get<string>();
            set { Set(value); OnPropertyChanged(nameof(CanNavigateToNext)); }
        }

        public string Password
        {
            get => Get<string>();
            set => Set(value);
        }

        public bool IsWorking
        {
            get => Get<bool>();
            private set { Set(value); OnPropertyChanged(nameof(CanNavigateToNext)); }
        }

        public string StatusText
        {
            get => Get<string>();
            private set => Set(value);
        }

        public override HelpId HelpId => HelpId.NetworkShareCredentialsControl;

        public override bool CanNavigateToNext => !IsWorking && !string.IsNullOrWhiteSpace(UserName);

        public override void Cancel()
        {
        }

        /// <summary>
        /// Moves on only when the shares could be listed with the credentials.
        /// </summary>
        public override async Task<bool> OnNavigatingToNextAsync()
        {
            IsWorking = true;
            StatusText = null;
            try
            {
                shareNames = await listSharesClient.ListSharesAsync(address, UserName, Password);
                return true;
            }
            catch (NoContactException)
            {
                StatusText = Resources.ListShares_NoContact;
            }
            catch (CredentialsException)
            {
                StatusText = Resources.ListShares_WrongUserNamePassword;
            }
            catch (ListSharesException)
            {
                StatusText = Resources.ListShares_GeneralError;
            }
            finally
            {
                IsWorking = false;
            }

            return false;
        }

        public override void OnLoaded()
        {
            StatusText = null;
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            IsSkipped = configuration.IsEnteringManually || configuration.IsOneClickNasInstallation != isNasAdministrator;
            address = configuration.Device?.Address;
            if (UserName == null)
            {
                UserName = configuration.DiscoveryUserName;
            }

            return Task.FromResult(true);
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            if (IsSkipped)
            {
                return;
            }

            configuration.DiscoveryUserName = UserName;
            configuration.DiscoveryPassword = Password;
            configuration.ShareNames = shareNames ?? new List<string>();
        }
    }
}
