/*
 * Exposes device collection changes as an observable notification stream.
 */
using System;

namespace CameraCompanion.Devices.CollectionChanges
{
    public interface IDeviceCollectionChangeNotifier
    {
        IObservable<DeviceCollectionChangeNotification> DeviceCollectionChanges { get; }
    }
}
