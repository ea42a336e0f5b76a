using Axis.Core.Contracts;

namespace CameraCompanion.Metadata.Nvr.RecordingStatus.Private
{
    /// <summary>
    /// The recording status a recorder reports for the stream of one record action rule.
    /// </summary>
    internal class RecordingStatusNotification
    {
        public RecordingStatusNotification(string actionRuleName, StorageRecordingStatus status)
        {
            Parameter.RequiresNotNullOrWhiteSpace(actionRuleName);

            ActionRuleName = actionRuleName;
            Status = status;
        }

        public string ActionRuleName { get; }

        public StorageRecordingStatus Status { get; }

        public override string ToString() => $"{ActionRuleName}: {Status}";
    }
}
