using CameraCompanion.ApplicationWindow;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// The setup wizard, shown as a page of the main window.
    /// </summary>
    internal interface IWizardControlViewModel : IMainWindowContent
    {
    }
}
