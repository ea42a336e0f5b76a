/*
 * Republishes storage changes as a stream. Each OnStorageChanged call pushes a notification
 * pairing the device with its storage to every current subscriber of StorageChangedObservable.
 * Being a single instance, it lets producers and subscribers share one subject.
 */
using System;
using System.Reactive.Subjects;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Devices.Firmware.Private
{
    [SingleInstance]
    internal class StorageChangedMediator : IStorageChangedMediator, IDisposable
    {
        public IObservable<StorageChangedNotification> StorageChangedObservable => storageChangedSubject;

        public StorageChangedMediator()
        {
        }

        public void OnStorageChanged(Device device, IStorage storage)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // Only device is checked, so storage may be null. Subscribers added later do not see
            // notifications already sent.
            storageChangedSubject.OnNext(new StorageChangedNotification(device, storage));
        }

        public void Dispose()
        {
            // After disposal, further OnStorageChanged calls throw ObjectDisposedException from
            // the subject.
            storageChangedSubject.Dispose();
        }

        private readonly Subject<StorageChangedNotification> storageChangedSubject = new Subject<StorageChangedNotification>();
    }
}
