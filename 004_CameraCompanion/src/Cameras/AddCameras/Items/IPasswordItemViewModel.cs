/*
 * Item for a camera that needs a password. It holds the Password, a command to validate
 * credentials and a command to cancel, and suggested credentials can be refreshed from a password
 * asynchronously.
 */
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal interface IPasswordItemViewModel : IItemViewModel
    {
        CameraItemStatus Status { get; }
        string StatusMessage { get; }
        RelayCommandAsync ValidateCredentialsCommand { get; }
        System.Windows.Input.ICommand CancelCommand { get; }
        string Password { get; set; }

        Task RefreshSuggestedCredentialsAsync(string password);
    }
}
