using System;
using Axis.Core.Logging;
using CameraCompanion.SetupWizard;
using Common.Help;

namespace CameraCompanion.Configuration.Private.Cameras.Private.AddCameras
{
    /// <summary>
    /// Hosts the add cameras wizard; the wizard's cancel and finish close the dialog.
    /// </summary>
    internal class AddCamerasDialogViewModel : HelpEnabledDialogViewModelBase, IAddCamerasDialogViewModel
    {
        private readonly IHelpService helpService;

        public AddCamerasDialogViewModel(
            Func<WizardExecuteActions, IAddCamerasWizardControlViewModel> wizardProvider,
            IHelpService helpService)
            : base(HelpId.AddCamerasWizard, helpService)
        {
            this.helpService = helpService;
            AddCamerasWizardControlViewModel = wizardProvider(new WizardExecuteActions(() => CloseWizard(false), () => CloseWizard(true)));
        }

        public IAddCamerasWizardControlViewModel AddCamerasWizardControlViewModel { get; }

        public bool IsAnyCameraSuccessfullyAdded => AddCamerasWizardControlViewModel.IsAnyCameraSuccessfullyAdded;

        public override void OnUnloaded()
        {
            // Late wizard callbacks must not set a result on a closed dialog.
            base.OnUnloaded();
            AddCamerasWizardControlViewModel.IsUnloaded = true;
        }

        protected override void ShowHelp()
        {
            var helpId = AddCamerasWizardControlViewModel.CurrentWizardPage?.HelpId ?? HelpId.AddCamerasWizard;
            Log.Info("ControlEvent - show help id: {0}", helpId);
            helpService.ShowHelp(this, helpId);
        }

        private void CloseWizard(bool result)
        {
            if (!AddCamerasWizardControlViewModel.IsUnloaded)
            {
                DialogResultCommand.Execute(result);
            }
        }
    }
}
