/*
 * Declares an observable of device selection change notifications.
 */
using System;

namespace CameraCompanion.Configuration
{
    public interface IDeviceSelectionNotifier
    {
        IObservable<DeviceSelectionChangedNotification> DeviceSelectionChange { get; }
    }
}
