// Stand-in for the maker's Axis.Vapix.ActionRules API: records into a recording group of the device.
namespace Axis.Vapix.ActionRules.Actions.V2
{
    public class RecordWithRecordingGroup : Action
    {
        public const string TemplateId = "com.axis.action.unlimited.recording.group";

        public RecordWithRecordingGroup(string name, string recordingGroupId)
            : base(name)
        {
            RecordingGroupId = recordingGroupId;
        }

        public string RecordingGroupId { get; }

        public override string Template => TemplateId;

        public override bool IsRecording => true;
    }
}
