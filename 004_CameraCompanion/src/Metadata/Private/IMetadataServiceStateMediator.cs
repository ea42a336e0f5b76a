/*
 * Relays per-device connection state: updates come in by serial and flag, and go out as an
 * observable stream.
 */
using System;

namespace CameraCompanion.Metadata.Private
{
    internal interface IMetadataServiceStateMediator
    {
        IObservable<StateChangedNotification> StateChangedNotification { get; }

        void NotifyStateChanged(string serial, bool isConnected);
    }
}
