using System;
using System.Reactive.Subjects;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.Metadata.DoorEvent.Private
{
    /// <summary>
    /// One shared instance, so the door control service sees what the door event processor
    /// publishes.
    /// </summary>
    [SingleInstance]
    internal class DoorEventMediator : IDoorEventStatePublisher, IDoorEventStateChangedNotifier, IDisposable
    {
        private readonly Subject<DoorEventNotification> doorEventChangedSubject = new Subject<DoorEventNotification>();

        public IObservable<DoorEventNotification> DoorEventChanged => doorEventChangedSubject;

        public void Publish(string serialNumber, uint port, PortState state)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            doorEventChangedSubject.OnNext(new DoorEventNotification(serialNumber, port, state));
        }

        public void Dispose() => doorEventChangedSubject.Dispose();
    }
}
