using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.Storage;
using System.Reactive.Subjects;
using System;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of StorageChangedMediator that its callers use.
    /// </summary>
    internal interface IStorageChangedMediator
    {
        IObservable<StorageChangedNotification> StorageChangedObservable { get; }

        void OnStorageChanged(Device device, IStorage storage);
    }
}
