/*
 * Exposes camera collection changes as an observable stream to subscribe to.
 */
using System;

namespace CameraCompanion.Cameras.CollectionChanges
{
    public interface ICameraCollectionChangeNotifier
    {
        IObservable<CameraCollectionChangeNotification> CameraCollectionChanges { get; }
    }
}
