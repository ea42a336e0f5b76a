using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationWindow;
using Common.Help;

namespace CameraCompanion.Sites.LogIn.NorraRia
{
    /// <summary>
    /// Main window content shown when the cloud cannot be reached; its command retries.
    /// </summary>
    internal interface IConnectNoContactViewModel : IViewModelBase, IMainWindowContent, IHelpSource
    {
        ICommand RetryCommand { get; }
    }
}
