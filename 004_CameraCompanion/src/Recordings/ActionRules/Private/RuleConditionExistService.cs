/*
 * Decides whether a device's event topic tree offers particular storage events. Each public check
 * describes a path of namespace and name pairs from the root topic downward. A shared recursive
 * walk follows that path through each level's subtopics and reports whether the whole path exists.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Vapix.ActionRules.Events;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class RuleConditionExistService : IRuleConditionExistService
    {
        public bool SupportsStorageAvailableEvent(IEnumerable<Topic> availableConditions)
        {
            Parameter.RequiresNotNull(availableConditions, nameof(availableConditions));

            return IsEventSupported(availableConditions,
                                    new TopicData(Namespace.Tns1, "Storage"),
                                    new TopicData(Namespace.Tnsaxis, "Status"),
                                    new TopicData(Namespace.Tnsaxis, "Available"));
        }

        public bool SupportsStorageFullEvent(IEnumerable<Topic> availableConditions)
        {
            Parameter.RequiresNotNull(availableConditions, nameof(availableConditions));

            return IsEventSupported(availableConditions,
                                    new TopicData(Namespace.Tns1, "Storage"),
                                    new TopicData(Namespace.Tnsaxis, "Status"),
                                    new TopicData(Namespace.Tnsaxis, "Full"));
        }

        public bool SupportsStorageLockedEvent(IEnumerable<Topic> availableConditions)
        {
            Parameter.RequiresNotNull(availableConditions, nameof(availableConditions));

            return IsEventSupported(availableConditions,
                                    new TopicData(Namespace.Tns1, "Storage"),
                                    new TopicData(Namespace.Tnsaxis, "Status"),
                                    new TopicData(Namespace.Tnsaxis, "Locked"));
        }

        /// <summary>
        /// This path has only two levels, and both are in the Tnsaxis namespace, while the other
        /// three checks start at a Tns1 Storage root.
        /// </summary>
        public bool SupportsStorageDisruptionEvent(IEnumerable<Topic> availableConditions)
        {
            Parameter.RequiresNotNull(availableConditions, nameof(availableConditions));

            return IsEventSupported(availableConditions,
                                    new TopicData(Namespace.Tnsaxis, "Storage"),
                                    new TopicData(Namespace.Tnsaxis, "Disruption"));
        }

        /// <summary>
        /// Consumes the path one level at a time. For Storage/Status/Full it finds Tns1 Storage
        /// among the roots, then Tnsaxis Status among that topic's subtopics, then Tnsaxis Full
        /// among those; an exhausted path returns true. A level with no match returns false. Only
        /// the first matching topic at each level is followed, so a later sibling with the same
        /// name and namespace is never searched.
        /// </summary>
        private static bool IsEventSupported(IEnumerable<Topic> availableConditions, params TopicData[] desiredConditionTopics)
        {
            var desiredTopic = desiredConditionTopics.FirstOrDefault();
            if (desiredTopic == null) return true;

            var matchingTopic = availableConditions.FirstOrDefault(topic => IsTopicMatch(topic, desiredTopic));
            if (matchingTopic == null) return false;

            return IsEventSupported(matchingTopic.Subtopics, desiredConditionTopics.Skip(1).ToArray());
        }

        private class TopicData
        {
            internal TopicData(Namespace topicNamespace, string topicName)
            {
                Namespace = topicNamespace;
                Name = topicName;
            }

            internal Namespace Namespace { get; private set; }
            internal string Name { get; private set; }
        }

        /// <summary>
        /// Both the name, compared as an ordinal string, and the namespace must be equal.
        /// </summary>
        private static bool IsTopicMatch(Topic t1, TopicData t2)
        {
            return t1.Name == t2.Name && t1.Namespace == t2.Namespace;
        }
    }
}
