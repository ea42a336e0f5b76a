// Stand-in for the maker's Axis.Vapix.ActionRules API: records a stream to a local disk for as long as
// the rule is active (or a fixed time), with pre and post buffers in milliseconds.
namespace Axis.Vapix.ActionRules.Actions.V1
{
    public class RecordToLocalStorage : Action
    {
        public const string TemplateId = "com.axis.action.fixed.recording.storage";

        public RecordToLocalStorage(string name, string streamOptions, int preBuffer, int postBuffer, bool isRunningAsLongAsActive, string storageId)
            : base(name)
        {
            StreamOptions = streamOptions;
            PreBuffer = preBuffer;
            PostBuffer = postBuffer;
            IsRunningAsLongAsActive = isRunningAsLongAsActive;
            StorageId = storageId;
        }

        public string StreamOptions { get; }

        public int PreBuffer { get; }

        public int PostBuffer { get; }

        public bool IsRunningAsLongAsActive { get; }

        public string StorageId { get; }

        public override string Template => TemplateId;

        public override bool IsRecording => true;
    }
}
