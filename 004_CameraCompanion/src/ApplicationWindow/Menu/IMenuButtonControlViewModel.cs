using System;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.Menu
{
    /// <summary>
    /// The main window's menu button: help, sign-in, feedback, system report, about, telemetry,
    /// contact information, switch site and log out.
    /// </summary>
    internal interface IMenuButtonControlViewModel : IViewModelBase
    {
        ICommand ShowHelpCommand { get; }

        /// <summary>
        /// Shows the sign-in page of the main window; set by the content selector.
        /// </summary>
        Action ShowSignInPageAction { get; set; }

        /// <summary>
        /// Tells whether the main window shows the sign-in page.
        /// </summary>
        Func<bool> IsInSignIn { get; set; }

        IMainWindowContent CurrentContent { get; set; }
    }
}
