using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback
{
    internal interface IFeedbackService
    {
        Task ShowFeedbackDialogAsync(IViewModelBase owner);
    }
}
