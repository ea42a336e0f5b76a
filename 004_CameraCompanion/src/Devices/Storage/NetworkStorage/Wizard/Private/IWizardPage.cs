using System.Threading.Tasks;
using Common.Help;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
    /// <summary>
    /// A page of the add-network-share wizard: it reads what earlier pages found from the wizard
    /// configuration, and adds its own result to it when the user moves on.
    /// </summary>
    internal interface IWizardPage
    {
        HelpId HelpId { get; }

        bool CanNavigateToNext { get; }

        /// <summary>
        /// True when the configuration makes the page unneeded; the wizard passes it by.
        /// </summary>
        bool IsSkipped { get; }

        void Cancel();

        Task<bool> OnNavigatingToNextAsync();

        void OnLoaded();

        Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false);

        void AppendConfigurationResult(NetworkShareWizardConfiguration configuration);
    }
}
