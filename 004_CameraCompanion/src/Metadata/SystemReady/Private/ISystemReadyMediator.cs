/*
 * Relays system readiness: a device serial and ready flag come in, and change notifications go out
 * as an observable stream.
 */
using System;

namespace CameraCompanion.Metadata.SystemReady.Private
{
    internal interface ISystemReadyMediator
    {
        IObservable<SystemReadyChangedNotification> SystemReadyChangedNotification { get; }

        void NotifySystemReadyChanged(string serialNumber, bool isReady);
    }
}
