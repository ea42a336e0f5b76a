/*
 * View model of the add-camera entry. It holds a status with a message, add, cancel and
 * clear-address commands, and a searchable list of internet cameras that can be checked, along
 * with a selection text and a flag for whether any camera is selected. Callers push one newly
 * found item in through UpdateDiscoveredCamera, or hand over a whole collection through
 * ReplaceDiscoveredCameras.
 */
using System.Collections.Generic;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal interface IAddCameraItemViewModel : IItemViewModel
    {
        string StatusMessage { get; }
        CameraItemStatus Status { get; set; }
        RelayCommandAsync AddCameraCommand { get; }
        System.Windows.Input.ICommand CancelCommand { get; }
        System.Windows.Input.ICommand ClearAddressCommand { get; }
        IEnumerable<IInternetCameraViewModel> FilteredInternetCameras { get; }
        string SearchString { get; set; }
        string Title { get; }
        string ToolTip { get; }
        string CameraSelectionText { get; }
        bool IsAnyCameraSelected { get; }
        System.Windows.Input.ICommand CheckUncheckCommand { get; }
        IInternetCameraViewModel SelectedCamera { get; set; }

        bool RefreshSuggestedCredentials(string password);
        void UpdateDiscoveredCamera(IItemViewModel camera);
        void ReplaceDiscoveredCameras(ICameraCollection cameras);
    }
}
