using System.Collections.Generic;
using System.Windows.Input;

using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// View model for the add-camera panel: manual address entry, selection of cameras from other
    /// sites, and updates to the discovered camera list.
    /// </summary>
    internal interface IAddCameraItemViewModel : IItemViewModel, IFilterable, ISelectable
    {
        string StatusMessage { get; }

        /// <summary>
        /// Settable here, unlike on ICameraItemViewModel, where callers can only read the status.
        /// </summary>
        CameraItemStatus Status { get; set; }

        RelayCommandAsync AddCameraCommand { get; }

        ICommand CancelCommand { get; }

        ICommand ClearAddressCommand { get; }

        IEnumerable<IInternetCameraViewModel> FilteredInternetCameras { get; }

        string SearchString { get; set; }

        bool IsPopupOpen { get; set; }

        double PopupHeight { get; set; }

        string Title { get; }

        string ToolTip { get; }

        string CameraSelectionText { get; }

        bool IsAnyCameraSelected { get; }

        ICommand CheckUncheckCommand { get; }

        IInternetCameraViewModel? SelectedCamera { get; set; }

        /// <summary>
        /// Checks given password against other sites suggested credentials.
        /// Suggests new credentials to all other sites of the same site account using this password.
        /// </summary>
        /// <param name="password">Password</param>
        /// <returns>True if the pwd was found in one or more of suggested credentials, otherwise false.</returns>
        bool RefreshSuggestedCredentials(string password);

        /// <summary>
        /// Updates the entry for one already discovered camera.
        /// </summary>
        void UpdateDiscoveredCamera(IItemViewModel camera);

        /// <summary>
        /// Replaces the whole discovered set instead of merging into it.
        /// </summary>
        void ReplaceDiscoveredCameras(ICameraCollection cameras);
    }
}
