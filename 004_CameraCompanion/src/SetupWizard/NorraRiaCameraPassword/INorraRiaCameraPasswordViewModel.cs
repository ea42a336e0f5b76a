/*
 * Contract for a wizard page view model that holds a password and its confirmation, with change
 * notification and help-source support.
 */
using System.ComponentModel;
using Axis.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.SetupWizard.NorraRiaCameraPassword
{
    internal interface INorraRiaCameraPasswordViewModel : IWizardPage, IViewModelBase, INotifyPropertyChanged,
        IHelpSource
    {
        string Password { get; set; }
        string ConfirmPassword { get; set; }
    }
}
