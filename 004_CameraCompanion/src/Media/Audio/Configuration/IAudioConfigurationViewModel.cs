using System;
using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Devices;

namespace CameraCompanion.Media.Audio.Configuration
{    
    /// <summary>
    /// View model for the configuration dialog for audio input.
    /// </summary>
    public interface IAudioConfigurationViewModel : IViewModelBase, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The configuration status notification shown in the dialog.
        /// </summary>
        CameraConfigurationStatusNotification ConfigurationStatusNotification { get; }
    }
}
