/*
 * Builds and recognizes the event descriptions that serve as action rule conditions. Topic filter
 * strings are composed once in static fields from the TopicFilter helpers. The factory methods
 * pair a topic with a message filter that tests a state flag encoded as "1" or "0", combined with
 * the disk id for storage events. The predicates classify an existing description's topic filter,
 * either by case-insensitive prefix or, for topics with variable parts, by regular expression.
 */
namespace CameraCompanion.Recordings.ActionRules
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.ActionRules.Events;
    using static Axis.Vapix.ActionRules.TopicFilter;

    internal static class RuleConditionApi
    {
        internal const string Storage = "Storage";
        internal const string Status = "Status";
        internal const string Available = "Available";
        internal const string Full = "Full";
        internal const string Locked = "Locked";
        internal const string Disruption = "Disruption";
        internal const string UniversalMotionDetection = "UniversalMotionDetection";
        /// <summary>
        /// Message filter states are strings: a true flag becomes "1" and false becomes "0".
        /// </summary>
        private const string Active = "1";
        private const string Inactive = "0";
        private const string DiskId = "disk_id";

        private static readonly string StorageAvailableTopic = Combine(
            CreateOnvif(Storage),
            CreateAxis(Status),
            Create(Available));

        private static readonly string StorageLockedTopic = Combine(
            CreateOnvif(Storage),
            CreateAxis(Status),
            Create(Locked));

        private static readonly string StorageFullTopic = Combine(
            CreateOnvif(Storage),
            CreateAxis(Status),
            Create(Full));

        private static readonly string StorageDisruptionTopic = Combine(
            CreateAxis(Storage),
            Create(Disruption));

        private static readonly string PirMotionDetectionTopic = Combine(
            CreateOnvif("Device"),
            CreateAxis("Sensor"),
            Create("PIR"));

        private static readonly string VideoMotionDetectionTopic = Combine(
            CreateOnvif("VideoAnalytics"),
            CreateAxis("MotionDetection"));

        private static readonly string VideoMotionDetection2Topic = Combine(
            CreateOnvif("RuleEngine"),
            CreateAxis("VideoMotionDetection/motion"));

        /// <summary>
        /// The {0} placeholder takes the one-based video source number. The variant without it
        /// serves as a prefix that matches VMD3 topics for any source.
        /// </summary>
        private static readonly string VideoMotionDetection3Topic = Combine(
            CreateOnvif("RuleEngine"),
            CreateAxis("VMD3/vmd3_video_{0}"));

        private static readonly string VideoMotionDetection3TopicWithoutImageSource = Combine(
            CreateOnvif("RuleEngine"),
            CreateAxis("VMD3/vmd3_video_"));

        /// <summary>
        /// Unlike the other motion topics, this one is built only with CreateAxis and has no
        /// CreateOnvif part; {0} takes the camera number.
        /// </summary>
        private static readonly string VideoMotionDetection4Topic = CreateAxis(
            "CameraApplicationPlatform/VMD/Camera{0}ProfileANY");

        private static readonly string VideoMotionDetectionUniversalTopic = Combine(
            CreateOnvif("VideoAnalytics"),
            CreateAxis("UniversalMotionDetection/DeviceId{0}/Channel{1}"));

        /// <summary>
        /// The camera placeholder is filled with a single-digit pattern, and IsMatch searches
        /// anywhere in the filter, so any single-digit camera number matches.
        /// </summary>
        private static readonly Regex Vmd4Regex =
            new Regex(string.Format(CultureInfo.InvariantCulture, VideoMotionDetection4Topic, @"\d"));

        /// <summary>
        /// The device id must be exactly twelve word characters followed by a word boundary, and
        /// the channel must be a single digit.
        /// </summary>
        private static readonly Regex VmdUniversalRegex = new Regex(
            string.Format(CultureInfo.InvariantCulture, VideoMotionDetectionUniversalTopic, @"\w{12}\b", @"\d"));

        internal static EventDescription StorageAvailableEvent(string diskId, bool isAvailable)
        {
            // The disk id test and the state test are joined with And, so the condition holds only
            // for that disk in the wanted state.
            var messageFilter = MessageFilter.Combine(
                MessageFilter.Create(DiskId, diskId),
                MessageFilterOperator.And,
                MessageFilter.Create("available", BoolToMessageFilterState(isAvailable)));

            return new EventDescription(StorageAvailableTopic, messageFilter);
        }

        internal static EventDescription StorageLockedEvent(string diskId, bool isLocked)
        {
            var messageFilter = MessageFilter.Combine(
                MessageFilter.Create(DiskId, diskId),
                MessageFilterOperator.And,
                MessageFilter.Create("locked", BoolToMessageFilterState(isLocked)));

            return new EventDescription(StorageLockedTopic, messageFilter);
        }

        internal static EventDescription StorageDisruptionEvent(string diskId, bool isDisruption)
        {
            var messageFilter = MessageFilter.Combine(
                MessageFilter.Create(DiskId, diskId),
                MessageFilterOperator.And,
                MessageFilter.Create("disruption", BoolToMessageFilterState(isDisruption)));

            return new EventDescription(StorageDisruptionTopic, messageFilter);
        }

        internal static EventDescription StorageFullEvent(string diskId, bool isFull)
        {
            var messageFilter = MessageFilter.Combine(
                MessageFilter.Create(DiskId, diskId),
                MessageFilterOperator.And,
                MessageFilter.Create("full", BoolToMessageFilterState(isFull)));

            return new EventDescription(StorageFullTopic, messageFilter);
        }

        /// <summary>
        /// Matches active motion reported in the given window only.
        /// </summary>
        internal static EventDescription VideoMotionDetectionEvent(string windowId)
        {
            var messageFilter = MessageFilter.Combine(
                MessageFilter.Create("window", windowId),
                MessageFilterOperator.And,
                MessageFilter.Create("motion", BoolToMessageFilterState(true)));

            return new EventDescription(VideoMotionDetectionTopic, messageFilter);
        }

        internal static EventDescription PirMotionDetectionEvent()
        {
            var messageFilter = MessageFilter.Create("state", BoolToMessageFilterState(true));
            return new EventDescription(PirMotionDetectionTopic, messageFilter);
        }

        internal static EventDescription VideoMotionDetection2Event()
        {
            var messageFilter = MessageFilter.Create("active", BoolToMessageFilterState(true));
            return new EventDescription(VideoMotionDetection2Topic, messageFilter);
        }

        internal static EventDescription VideoMotionDetection3Event(int videoSourceIndex)
        {
            var messageFilter = MessageFilter.Create("active", BoolToMessageFilterState(true));
            // Topics count sources from one, so index 0 produces vmd3_video_1.
            return new EventDescription(VideoMotionDetection3Topic.FormatInvariant(videoSourceIndex + 1), messageFilter);
        }

        internal static EventDescription VideoMotionDetection4Event(int videoSourceIndex)
        {
            var messageFilter = MessageFilter.Create("active", BoolToMessageFilterState(true));
            return new EventDescription(VideoMotionDetection4Topic.FormatInvariant(videoSourceIndex + 1), messageFilter);
        }

        internal static EventDescription VideoMotionDetectionUniversalEvent(string serialNumber, int videoSourceIndex)
        {
            var messageFilter = MessageFilter.Create("active", BoolToMessageFilterState(true));
            // Fills the device id with the serial number and the channel with the one-based index;
            // for example, index 0 gives Channel1.
            return new EventDescription(
                VideoMotionDetectionUniversalTopic.FormatInvariant(
                    serialNumber,
                    videoSourceIndex + 1),
                messageFilter);
        }

        /// <summary>
        /// Prefix match: any topic filter that starts with the video motion topic counts,
        /// regardless of case.
        /// </summary>
        internal static bool IsVideoMotion(EventDescription description)
        {
            return IsMatchingTopic(VideoMotionDetectionTopic, description);
        }

        internal static bool IsVideoMotionDetection2(EventDescription description)
        {
            return IsMatchingTopic(VideoMotionDetection2Topic, description);
        }

        internal static bool IsVideoMotionDetection3(EventDescription description)
        {
            return IsMatchingTopic(VideoMotionDetection3TopicWithoutImageSource, description);
        }

        /// <summary>
        /// VMD4 and universal topics carry variable numbers, so they are recognized by regex
        /// instead of by prefix.
        /// </summary>
        internal static bool IsVideoMotionDetection4(EventDescription description)
        {
            return Vmd4Regex.IsMatch(description.TopicFilter);
        }

        internal static bool IsVideoMotionDetectionUniversal(EventDescription description)
        {
            return VmdUniversalRegex.IsMatch(description.TopicFilter);
        }

        internal static bool IsPirMotionDetection(EventDescription description)
        {
            return IsMatchingTopic(PirMotionDetectionTopic, description);
        }

        /// <summary>
        /// Ordinal, case-insensitive prefix test, so a description whose topic filter extends the
        /// topic still matches.
        /// </summary>
        private static bool IsMatchingTopic(string topic, EventDescription description)
        {
            return description.TopicFilter.StartsWith(topic, StringComparison.OrdinalIgnoreCase);
        }

        private static string BoolToMessageFilterState(bool isActive)
        {
            return isActive ? Active : Inactive;
        }
    }
} 
