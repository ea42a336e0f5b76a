using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers
{
    /// <summary>
    /// Shown only for a NAS configured automatically: every camera gets its own NAS user (the
    /// serial number unless changed), with the site password. Moving on needs a valid user for
    /// every camera and no user shared by two cameras.
    /// </summary>
    internal class AddStorageUserControlViewModel : NetworkShareWizardPage, IAddStorageUserControlViewModel
    {
        private readonly Action userChangedAction;
        private readonly NetworkShareWizardConfiguration checkedConfiguration = new NetworkShareWizardConfiguration();

        public AddStorageUserControlViewModel(Action userChangedAction)
        {
            this.userChangedAction = userChangedAction;
            StorageCameras = new List<StorageCameraControlViewModel>();
        }

        public IReadOnlyList<StorageCameraControlViewModel> StorageCameras
        {
            get => Get<IReadOnlyList<StorageCameraControlViewModel>>();
            private set => Set(value);
        }

        public string ValidationText
            => checkedConfiguration.IsAnyUserMissing()
                ? Resources.AddNetworkShare_SomeCamerasHaveNoUser
                : checkedConfiguration.IsAnyUserDuplicated() ? Resources.AddNetworkShare_SomeCamerasHaveDuplicateUser : string.Empty;

        public override HelpId HelpId => HelpId.NetworkShareAddUsersControl;

        public override bool CanNavigateToNext => string.IsNullOrEmpty(ValidationText);

        public override void Cancel()
        {
        }

        public override Task<bool> OnNavigatingToNextAsync() => Task.FromResult(CanNavigateToNext);

        public override void OnLoaded()
        {
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            IsSkipped = !configuration.IsOneClickNasInstallation;
            if (!IsSkipped && !navigatesToPrevious)
            {
                StorageCameras = (configuration.WizardCameras ?? Enumerable.Empty<IWizardStorageCameraViewModel>())
                    .Select(c => new StorageCameraControlViewModel(c.Camera.SerialNumber, c.CameraName, configuration.CurrentNetworkShareInfo, configuration.SitePassword, OnUserChanged))
                    .ToList();
                checkedConfiguration.StorageCameras = StorageCameras;
                OnUserChanged();
            }

            return Task.FromResult(true);
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            configuration.StorageCameras = IsSkipped ? null : StorageCameras;
        }

        private void OnUserChanged()
        {
            OnPropertyChanged(nameof(ValidationText));
            OnPropertyChanged(nameof(CanNavigateToNext));
            userChangedAction();
        }
    }
}
