// Stand-in for the maker's Axis.Vapix.ActionRules API: an event a rule starts on or is conditioned by:
// a topic filter and an optional message filter.
namespace Axis.Vapix.ActionRules
{
    public class EventDescription
    {
        public EventDescription(string topicFilter, string messageFilter = null)
        {
            TopicFilter = topicFilter;
            MessageFilter = messageFilter;
        }

        public string TopicFilter { get; }

        public string MessageFilter { get; }

        public override string ToString() => MessageFilter == null ? TopicFilter : TopicFilter + " " + MessageFilter;
    }
}
