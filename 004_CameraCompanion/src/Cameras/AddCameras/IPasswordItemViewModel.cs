/*
 * Contract for a camera list entry that collects a password, exposing an async
 * credential-validation command, a cancel command and a status message.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IPasswordItemViewModel : IItemViewModel
    {
        #region Properties

        /// <summary>
        /// Unlike IDiscoveredItemViewModel, Status here has no setter.
        /// </summary>
        CameraItemStatus Status { get; }

        string StatusMessage { get; }

        RelayCommandAsync ValidateCredentialsCommand { get; }

        ICommand CancelCommand { get; }

        string Password { get; set; }

        #endregion

        #region Methods

        Task RefreshSuggestedCredentialsAsync(string password);

        #endregion
    }
}
