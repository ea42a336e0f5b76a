// Stand-in for the maker's Axis.Vapix.ActionRules API: records a stream to a local disk for a fixed
// time after the rule triggers, with pre and post buffers in milliseconds.
namespace Axis.Vapix.ActionRules.Actions.V1
{
    public class RecordToLocalStorageFixed : RecordToLocalStorage
    {
        public RecordToLocalStorageFixed(string name, string streamOptions, int preBuffer, int postBuffer, string storageId)
            : base(name, streamOptions, preBuffer, postBuffer, false, storageId)
        {
        }
    }
}
