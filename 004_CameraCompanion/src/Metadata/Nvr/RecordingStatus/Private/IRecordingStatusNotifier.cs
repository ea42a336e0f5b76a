/*
 * Exposes storage recording status changes as an observable stream of notifications.
 */
using System;

namespace CameraCompanion.Metadata.Nvr.RecordingStatus.Private
{
    internal interface IRecordingStatusNotifier
    {
        IObservable<RecordingStatusNotification> StorageRecordingStatusChanged { get; }
    }
}
