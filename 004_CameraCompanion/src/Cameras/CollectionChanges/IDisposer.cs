/*
 * Ties an object's disposal to the removal of the given camera.
 */
using System;

namespace CameraCompanion.Cameras.CollectionChanges
{
    public interface IDisposer
    {
        void DisposeWhenCameraIsRemoved(IDisposable disposable, CameraId cameraId);
    }
}
