/*
 * Shared hub for virtual input changes. Publish checks the serial number and requires a port above
 * 0, then pushes a VirtualInputNotification to subscribers of VirtualInputChanged.
 */
using System;
using System.Reactive.Subjects;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Metadata.Private;

namespace CameraCompanion.Metadata.VirtualInputStateNotification.Private
{
    [SingleInstance]
    internal class VirtualInputMediator : IVirtualInputStatePublisher, IVirtualInputStateChangedNotifier
    {
        /// <summary>
        /// A plain subject with no replay, so subscribers receive only changes published after they
        /// subscribe. After Dispose, the OnNext inside Publish throws ObjectDisposedException.
        /// </summary>
        private readonly Subject<VirtualInputNotification> virtualInputChangedSubject =
            new Subject<VirtualInputNotification>();

        public IObservable<VirtualInputNotification> VirtualInputChanged => virtualInputChangedSubject;

        public void Publish(string serialNumber, uint port, PortState state)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.Requires(port > 0);

            virtualInputChangedSubject.OnNext(new VirtualInputNotification(serialNumber,
                port, state));
        }

        public void Dispose() => virtualInputChangedSubject.Dispose();
    }
}
