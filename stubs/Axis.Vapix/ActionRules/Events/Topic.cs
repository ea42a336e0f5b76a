// Stand-in for the maker's Axis.Vapix.ActionRules API: one node of the event topic tree a device declares.
namespace Axis.Vapix.ActionRules.Events
{
    using System.Collections.Generic;

    public class Topic
    {
        public Topic(Namespace topicNamespace, string name, IList<Topic> subtopics = null)
        {
            Namespace = topicNamespace;
            Name = name;
            Subtopics = subtopics ?? new List<Topic>();
        }

        public Namespace Namespace { get; }

        public string Name { get; }

        public IList<Topic> Subtopics { get; }

        public override string ToString() => Name;
    }
}
