using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.Devices;
using CameraCompanion.LiveView.Private;
using CameraCompanion.Media.ViewModes;
using CameraCompanion.Media.Video;

namespace CameraCompanion.LiveView.Thumbnails
{
    /// <summary>
    /// The view model for a video control location that supports replacing the video control with another video control.
    /// </summary>
    internal interface IThumbnailVideoControlViewModel : IVideoControlViewModel, IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Whether the location can host multiple video controls consuming multiple streams. 
        /// </summary>
        bool IsMultipleStreamsAllowed { get; }

        /// <summary>
        /// Reflects whether this thumbnail is the one chosen in ISelectedLiveCameraService.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// The view modes that can be picked for this thumbnail's camera.
        /// </summary>
        IViewModeCollectionViewModel ViewModeCollectionViewModel { get; }
    }
}
