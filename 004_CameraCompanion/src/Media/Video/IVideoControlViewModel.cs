/*
 * Declares the bindable state of one video control: its camera, requested and actual playback
 * states, connection URL, and status view model, plus volume, quality, audio, reuse and resolution
 * settings. Property changes are announced through INotifyPropertyChanged, and HasStreamingError
 * is read-only.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;
using AxisVideoElementLib;

namespace CameraCompanion.Media.Video
{
    internal interface IVideoControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        Camera Camera { get; }

        bool IsStreamingEnabled { get; set; }

        RequestedState RequestedState { get; set; }

        ActualState ActualState { get; set; }

        Uri ConnectionUrl { get; }

        ICameraStatusControlViewModel CameraStatusControlViewModel { get; }

        int Volume { get; set; }

        H264QualityMode QualityMode { get; set; }

        bool HasAudio { get; set; }

        bool ReuseControl { get; set; }

        Size Resolution { get; set; }
        bool HasStreamingError { get; }
    }
}
