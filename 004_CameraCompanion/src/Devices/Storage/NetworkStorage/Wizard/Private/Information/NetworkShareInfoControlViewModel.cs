using System.Linq;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Information
{
    /// <summary>
    /// Shows the share the earlier pages chose and the cameras that will store on it.
    /// </summary>
    internal class NetworkShareInfoControlViewModel : NetworkShareWizardPage, INetworkShareInfoControlViewModel
    {
        public NetworkShareInfo NetworkShareInfo
        {
            get => Get<NetworkShareInfo>();
            private set => Set(value);
        }

        public string UsersText
        {
            get => Get<string>();
            private set => Set(value);
        }

        public override HelpId HelpId => HelpId.NetworkShareUserInfoControl;

        public override bool CanNavigateToNext => NetworkShareInfo != null;

        public override void Cancel()
        {
        }

        public override Task<bool> OnNavigatingToNextAsync() => Task.FromResult(true);

        public override void OnLoaded()
        {
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            NetworkShareInfo = configuration.CurrentNetworkShareInfo;
            var cameraNames = (configuration.WizardCameras ?? Enumerable.Empty<IWizardStorageCameraViewModel>()).Select(c => c.CameraName).ToList();
            UsersText = (cameraNames.Count == 1 ? Resources.NetworkShareInfo_UsersOne : Resources.NetworkShareInfo_Users) + ": " + string.Join(", ", cameraNames);
            return Task.FromResult(true);
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
        }
    }
}
