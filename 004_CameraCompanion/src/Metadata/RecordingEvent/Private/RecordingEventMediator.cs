/*
 * Relays continuous-recording state changes: each valid call to
 * NotifyContinuousRecordingStateChanged pushes a ContinuousRecordingEvent to every current
 * subscriber of ContinuousRecordingStateChanged.
 */
namespace CameraCompanion.Metadata.RecordingEvent.Private
{
    using System;
    using System.Reactive.Subjects;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;

    [SingleInstance]
    internal class RecordingEventMediator : IRecordingEventReciever,
                                            IRecordingEventNotifier
    {
        /// <summary>
        /// A plain Subject replays nothing, so subscribers only see changes raised after they
        /// subscribe.
        /// </summary>
        private readonly Subject<ContinuousRecordingEvent> subject = new Subject<ContinuousRecordingEvent>();

        public IObservable<ContinuousRecordingEvent> ContinuousRecordingStateChanged => this.subject;

        public void NotifyContinuousRecordingStateChanged(string serialNumber, RecordingState recordingState)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            this.subject.OnNext(new ContinuousRecordingEvent(serialNumber, recordingState));
        }
    }
}
