using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Axis.UI.Mvvm;
using Common.Help;
using CameraCompanion.ApplicationWindow;

namespace CameraCompanion.LogIn
{
    /// <summary>
    /// The view model for the LogInControl user control. 
    /// </summary>
    internal interface ILogInControlViewModel : IViewModelBase, INotifyPropertyChanged, IMainWindowContent, IHelpSource
    {
        /// <summary>
        /// Command that launches the wizard.
        /// </summary>
        ICommand ShowWizardCommand { get; }

        /// <summary>
        /// Command to show the streaming, that users have not logged in back to, 
        /// of a workspace available to the currently logged in user.
        /// </summary>
        ICommand ShowWorkspacesCommand { get; }

        /// <summary>
        /// Command to log in to Site Companion using the password in <see cref="Password"/>.
        /// </summary>
        RelayCommandAsync LogInCommand { get; }

        /// <summary>
        /// Command to cancel an ongoing log in.
        /// </summary>
        ICommand CancelCommand { get; }

        /// <summary>
        /// The password to use for logging in.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Whether to save the password after a successfull log in.
        /// </summary>
        bool SavePassword { get; set; }

        /// <summary>
        /// The error message to display.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// The visibility of site selection.
        /// </summary>
        Visibility SiteSelectionVisibility { get; }
        
        /// <summary>
        /// The visibility of progress when logging in.
        /// </summary>
        Visibility ProgressVisibility { get; }

        /// <summary>
        /// The visibility of the error message.
        /// </summary>
        Visibility ErrorMessageVisibility { get; }

        /// <summary>
        /// The tool tip to display over the log in button.
        /// </summary>
        string LogInButtonToolTipText { get; }

        /// <summary>
        /// A value whether a log in is not in progress.
        /// </summary>
        bool IsNotInProgress { get; }

        /// <summary>
        /// A message to indicate that caps lock is on.
        /// </summary>
        string CapsLockMessage { get; }

        /// <summary>
        /// Ready, InProgress or ShowErrorMessage; the visibility properties above follow from it.
        /// </summary>
        LogInStatus LogInStatus { get; }
    }

    /// <summary>
    /// The status of the log in view.
    /// </summary>
    public enum LogInStatus
    {
        /// <summary>
        /// Ready to log in.
        /// </summary>
        Ready,

        /// <summary>
        /// Show an error message.
        /// </summary>
        ShowErrorMessage,

        /// <summary>
        /// Attempting to log in.
        /// </summary>
        InProgress
    }
}
