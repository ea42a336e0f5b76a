/*
 * Bindable view model holding the fields of a VAPIX Recording. The constructor copies them once,
 * and the private setters leave them unchanged afterwards.
 */
using System;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using Axis.Vapix.Recordings;

namespace CameraCompanion.Recordings.Private
{
    internal class RecordingViewModel : ViewModelBase
    {
        public RecordingViewModel(Recording recording)
        {
            // A null recording is rejected before any field is read.
            Parameter.RequiresNotNull(recording, "recording");

            RecordingId = recording.RecordingId;
            DiskId = recording.DiskId;
            StartTime = recording.StartTime;
            StopTime = recording.StopTime;
            RecordingCategory = recording.RecordingCategory;
            Status = recording.Status;
            Locked = recording.Locked;
        }

        public string RecordingId { get; private set; }
        public string DiskId { get; private set; }
        /// <summary>
        /// The start and stop times stay nullable, as in the source, and nothing here fills in a
        /// missing value.
        /// </summary>
        public DateTime? StartTime { get; private set; }
        public DateTime? StopTime { get; private set; }
        public RecordingCategory RecordingCategory { get; private set; }
        public RecordingStatus Status { get; private set; }
        public bool Locked { get; private set; }
    }
}
