/*
 * Holds the metadata event topic strings for call state, virtual input and door relay events.
 */
namespace CameraCompanion.Metadata
{
    public static class MetadataEventTopics
    {
        public const string CallStateEventTopic = "tnsaxis:Call/State";

        public const string VirtualInputEventTopic = "tns1:Device/tnsaxis:IO/VirtualInput";

        public const string DoorEventTopic = "tns1:Device/Trigger/Relay";
    }
}
