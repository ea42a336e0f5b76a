/*
 * View model for one live camera, pairing a settable Camera and its name with a thumbnail video
 * view model and calls to start and stop streaming.
 */
using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.Thumbnails;

namespace CameraCompanion.LiveView.Private
{
    internal interface ILiveCameraViewModel : IViewModelBase, INotifyPropertyChanged
    {
        Camera Camera { get; set; }

        string CameraName { get; }

        IThumbnailVideoControlViewModel Video { get; }

        void StartStreaming();

        void StopStreaming();
    }
}
