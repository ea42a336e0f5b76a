using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using Common.Help;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// Drives a maintenance wizard dialog. It builds the wizard view model through a supplied
    /// factory and hands it cancel and complete callbacks that set the dialog result. While the
    /// wizard or its current page forbids cancelling, it blocks closing the window. Loading finds
    /// the open MaintenanceDialog and subscribes to its Closing event, and unloading unsubscribes
    /// and marks the wizard unloaded so later callbacks do nothing. A flag set by those callbacks
    /// lets the close they trigger pass the Closing check once.
    /// </summary>
    internal class MaintenanceDialogViewModel : HelpEnabledDialogViewModelBase, IMaintenanceDialogViewModel
    {
        private readonly IViewService viewService;        
        private readonly IHelpService helpService;
        /// <summary>
        /// Set just before the wizard itself ends the dialog so that Onclosing lets that one close
        /// through; Onclosing resets it.
        /// </summary>
        private bool isCompletingWizard;
        /// <summary>
        /// The dialog window found on load, kept so the same instance can be unsubscribed on
        /// unload.
        /// </summary>
        private Window window;

        public MaintenanceDialogViewModel(
            MaintenanceInfo info,
            Func<MaintenanceInfo, WizardExecuteActions, IMaintenanceWizardControlViewModel> provider,
            IViewService viewService,
            IHelpService helpService)
            : base(HelpId.MaintenanceDialog, helpService)
        {
            Parameter.RequiresNotNull(info, nameof(info));

            this.viewService = viewService;
            this.helpService = helpService;
            // The wizard receives these callbacks so it can end the dialog with a false (cancel)
            // or true (complete) result.
            var wizardExecuteAction = new WizardExecuteActions(CancelWizard, CompleteWizard);
            MaintenanceWizardControlViewModel = provider(info, wizardExecuteAction);
        }                       

        /// <inheritdoc/>
        public ICommand CloseCommand
        {
            // A new RelayCommand is created on every read of this property.
            get { return new RelayCommand(OnClose); }
        }

        /// <inheritdoc/>
        public IMaintenanceWizardControlViewModel MaintenanceWizardControlViewModel
        {
            get
            {
                return Get<IMaintenanceWizardControlViewModel>();
            }
            private set
            {
                Set(value);
            }
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            // Takes the first open MaintenanceDialog among the application's windows; if none is
            // found, no Closing handler is attached and window closes are not guarded.
            window = Application.Current.Windows.OfType<MaintenanceDialog>().FirstOrDefault();
            if (window != null)
            {
                window.Closing += Onclosing;
            }
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Once unloaded, CancelWizard and CompleteWizard do nothing, so no dialog result is
            // set after the view is gone.
            this.MaintenanceWizardControlViewModel.IsUnloaded = true;
            if (window != null)
            {
                window.Closing -= Onclosing;
            }
        }

        protected override void ShowHelp()
        {
            // Help follows the wizard's current page; with no page, nothing is shown.
            if (MaintenanceWizardControlViewModel.CurrentWizardPage != null)
            {
                Log.Info($"ControlEvent - show help id: {MaintenanceWizardControlViewModel.CurrentWizardPage.HelpId}");
                helpService.ShowHelp(this, MaintenanceWizardControlViewModel.CurrentWizardPage.HelpId);
            }
        }

        private void CancelWizard()
        {
            if (!MaintenanceWizardControlViewModel.IsUnloaded)
            {
                // The flag is set before the result command runs so that, if the command closes
                // the window, Onclosing skips the cancel check.
                isCompletingWizard = true;                
                DialogResultCommand.Execute(false);
            }
        }

        private void CompleteWizard()
        {
            if (!MaintenanceWizardControlViewModel.IsUnloaded)
            {
                isCompletingWizard = true;
                DialogResultCommand.Execute(true);
            }
        }

        private void Onclosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Log.Info($"ControlEvent - OnClose.");

            // The close is allowed when the wizard ended the dialog, or when both the wizard and
            // its current page allow cancelling. For example, a page reporting CanCancel false
            // keeps the window open and shows the warning.
            if (isCompletingWizard || 
                (MaintenanceWizardControlViewModel.CanCancel && MaintenanceWizardControlViewModel.CurrentWizardPage.CanCancel))
            {
                // Resetting the flag makes it cover exactly one close.
                isCompletingWizard = false;
                return;
            }

            viewService.ShowMessageBox(
                Resources.MaintenanceDialogViewModel_CloseDescription,
                Resources.OngoingMaintenanceOperationsDialogCaption,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            // Cancelling the event keeps the window open.
            e.Cancel = true;
        }

        private void OnClose()
        {
            Log.Info($"ControlEvent - OnClose.");

            // This uses the same rule as Onclosing but without the completion flag.
            if (MaintenanceWizardControlViewModel.CanCancel && MaintenanceWizardControlViewModel.CurrentWizardPage.CanCancel)
            {
                // The base command is used because this class's own CloseCommand would call
                // OnClose again.
                base.CloseCommand.Execute(null);
            }
            else
            {
                viewService.ShowMessageBox(
                    Resources.MaintenanceDialogViewModel_CloseDescription,
                    Resources.OngoingMaintenanceOperationsDialogCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }
    }
}
