/*
 * Exposes the live camera view models as a read-only observable collection, with calls to start
 * and stop streaming.
 */
using System.Collections.ObjectModel;

namespace CameraCompanion.LiveView.Private
{
    internal interface ILiveCamerasService
    {
        ReadOnlyObservableCollection<ILiveCameraViewModel> Cameras { get; }

        void StartStreaming();

        void StopStreaming();
    }
}
