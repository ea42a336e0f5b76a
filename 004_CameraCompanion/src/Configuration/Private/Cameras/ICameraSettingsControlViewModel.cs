/*
 * Exposes, for a WPF view, the camera list with its current selection, commands to add, remove and
 * refresh cameras, and layout state.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using CameraCompanion.Configuration.Private.Cameras.Private;
using Common.Telemetry;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras
{
    internal interface ICameraSettingsControlViewModel : IConfigurationItem, ITrackedItem
    {
        ObservableCollection<ICameraConfigurationViewModel> Cameras { get; }

        ICameraConfigurationViewModel SelectedCamera { get; }

        ICommand RemoveCameraCommand { get; }

        ICommand RefreshCamerasCommand { get; }

        bool ItemDropped { get; set; }

        Visibility SelectionVisibility { get; }

        /// <summary>
        /// Settable so the view can write back a resized details row height.
        /// </summary>
        GridLength DetailsHeight { get; set; }

        ICommand AddCamerasCommand { get; }

        string AddToolTip { get; }
    }
}
