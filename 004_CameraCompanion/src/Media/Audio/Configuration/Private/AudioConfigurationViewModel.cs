using System;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;

namespace CameraCompanion.Media.Audio.Configuration.Private
{
    /// <summary>
    /// Audio input configuration of one camera; follows the camera's configuration status.
    /// </summary>
    internal class AudioConfigurationViewModel : ViewModelBase, IAudioConfigurationViewModel
    {
        private readonly IDisposable statusSubscription;

        public AudioConfigurationViewModel(Camera camera, IConfigurationStatusService configurationStatusService, IDisposer disposer)
        {
            statusSubscription = configurationStatusService.ConfigurationStatusChanged(camera.Id)
                .Subscribe(notification => ConfigurationStatusNotification = notification);
            disposer.DisposeWhenCameraIsRemoved(this, camera.Id);
        }

        public CameraConfigurationStatusNotification ConfigurationStatusNotification
        {
            get => Get<CameraConfigurationStatusNotification>();
            private set => Set(value);
        }

        public void Dispose()
        {
            statusSubscription.Dispose();
        }
    }
}
