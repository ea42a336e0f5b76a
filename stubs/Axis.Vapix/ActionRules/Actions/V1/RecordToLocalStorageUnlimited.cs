// Stand-in for the maker's Axis.Vapix.ActionRules API: records a stream to a local disk while the rule
// is active, with pre and post buffers in milliseconds.
namespace Axis.Vapix.ActionRules.Actions.V1
{
    public class RecordToLocalStorageUnlimited : Action
    {
        public const string TemplateId = "com.axis.action.unlimited.recording.storage";

        public RecordToLocalStorageUnlimited(string name, string streamOptions, int preBuffer, int postBuffer, string storageId)
            : base(name)
        {
            StreamOptions = streamOptions;
            PreBuffer = preBuffer;
            PostBuffer = postBuffer;
            StorageId = storageId;
        }

        public string StreamOptions { get; }

        public int PreBuffer { get; }

        public int PostBuffer { get; }

        public string StorageId { get; }

        public override string Template => TemplateId;

        public override bool IsRecording => true;
    }
}
