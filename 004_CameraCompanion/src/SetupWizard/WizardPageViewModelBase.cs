using Axis.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// Base of the wizard pages: by default a page may be left either way or cancelled, is never
    /// skipped and lets every navigation through.
    /// </summary>
    internal abstract class WizardPageViewModelBase : ViewModelBase, IWizardPage, IHelpSource
    {
        protected WizardPageViewModelBase()
        {
            CanCancel = true;
            CanNavigateToNext = true;
        }

        public abstract HelpId HelpId { get; }

        public virtual bool CanNavigateToNext { get; protected set; }

        public virtual bool CanNavigateToPrevious => true;

        public virtual bool CanCancel { get; protected set; }

        public virtual bool IsSkipped { get; protected set; }

        public abstract void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction);

        public abstract void AppendConfigurationResult(ConfigurationResult configurationResult);

        public virtual bool OnNavigatingToNext()
        {
            return true;
        }

        public virtual bool OnNavigatingToPrevious()
        {
            return true;
        }
    }
}
