using System.Windows.Input;
using Common.Help;
using CameraCompanion.ApplicationWindow;

namespace CameraCompanion.LogIn
{
    /// <summary>
    /// A view model that represents a page asking to start with the Site Companion Wizard.
    /// </summary>
    internal interface IGetStartedControlViewModel : IMainWindowContent, IHelpSource
    {
        /// <summary>
        /// A command to show the Site Companion Wizard.
        /// </summary>
        ICommand ShowWizardCommand { get; }

    }
}
