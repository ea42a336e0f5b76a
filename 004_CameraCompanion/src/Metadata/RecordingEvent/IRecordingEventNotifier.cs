/*
 * Exposes continuous recording state changes as an observable event stream.
 */
using System;

namespace CameraCompanion.Metadata.RecordingEvent
{
    internal interface IRecordingEventNotifier
    {
        IObservable<ContinuousRecordingEvent> ContinuousRecordingStateChanged { get; }
    }
}
