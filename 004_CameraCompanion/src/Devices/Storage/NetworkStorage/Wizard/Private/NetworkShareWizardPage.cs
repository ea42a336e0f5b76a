using System.Threading.Tasks;
using Axis.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
    /// <summary>
    /// Base of the add-network-share wizard pages.
    /// </summary>
    internal abstract class NetworkShareWizardPage : ViewModelBase, IWizardPage
    {
        public abstract HelpId HelpId { get; }

        public abstract bool CanNavigateToNext { get; }

        public bool IsSkipped
        {
            get => Get<bool>();
            protected set => Set(value);
        }

        public abstract void Cancel();

        public abstract Task<bool> OnNavigatingToNextAsync();

        public abstract void OnLoaded();

        public abstract Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false);

        public abstract void AppendConfigurationResult(NetworkShareWizardConfiguration configuration);
    }
}
