/*
 * Holds the element names, attribute names and value strings used to read and write VMD3
 * configuration XML. XmlBuilder and XmlHelper both use them, so both work against the same
 * document layout.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class XmlConstants
    {
        /// <summary>
        /// Element names. They convert to XNames without a namespace, so Descendants lookups match
        /// only elements that have no namespace.
        /// </summary>
        internal static readonly string Event = "event";
        internal static readonly string NamedObject = "namedObject";
        internal static readonly string NamedObjects = "namedObjects";
        internal static readonly string Parameter = "parameter";
        internal static readonly string Polygon = "polygon";
        internal static readonly string Point = "point";
        internal static readonly string Data = "data";
        internal static readonly string Rule = "rule";
        internal static readonly string RuleEngines = "ruleEngines";
        internal static readonly string RuleEngine = "ruleEngine";
        internal static readonly string AnalyticSource = "analyticSource";
        
        internal static readonly string Int = "int";

        /// <summary>
        /// Attribute names, followed further down by attribute values and rule parameter names.
        /// </summary>
        internal static readonly string Status = "status";
        internal static readonly string KnownTypeName = "knownTypeName";
        internal static readonly string Name = "name";
        internal static readonly string NiceName = "nicename";
        internal static readonly string Value = "value";
        internal static readonly string X = "x";
        internal static readonly string Y = "y";
        internal static readonly string ImageSource = "imageSource";
        /// <summary>
        /// Name of the only rule that XmlBuilder writes parameters to.
        /// </summary>
        internal static readonly string Detection0 = "detection_0";
        /// <summary>
        /// Rule parameter names; each links the rule to a namedObject named below, e.g. Width
        /// points at "Object Width".
        /// </summary>
        internal static readonly string Time = "Time";
        internal static readonly string Width = "Width";
        internal static readonly string Height = "Height";
        internal static readonly string Duration = "Duration";
        internal static readonly string Distance = "Distance";
        internal static readonly string Channel = "Channel";
        internal static readonly string IncludeArea = "IncludeArea";
        internal static readonly string ExcludeAreaAttributeFormat = "ExcludeArea{0}";
        /// <summary>
        /// Names given to the namedObject elements written under namedObjects.
        /// </summary>
        internal static readonly string DetectionArea = "Detection Area";
        internal static readonly string ExcludeArea = "Exclude Area";
        /// <summary>
        /// Filled with a 1-based index, e.g. "Exclude Area 2" for the second exclude area.
        /// </summary>
        internal static readonly string ExcludeAreaFormat = "Exclude Area {0}";
        internal static readonly string ObjectDuration = "Object Duration";
        internal static readonly string ObjectWidth = "Object Width";
        internal static readonly string ObjectHeight = "Object Height";
        internal static readonly string TraveledDistance = "Traveled Distance";
        internal static readonly string VisualDuration = "Visual Duration";
        /// <summary>
        /// knownTypeName values that tell polygon data apart from integer data.
        /// </summary>
        internal static readonly string GeometryPolygon = "geometry.polygon";
        internal static readonly string CoreInt = "core.int";
        internal static readonly string Enabled = "enabled";
        /// <summary>
        /// Filled with the 1-based source number when a default block is created.
        /// </summary>
        internal static readonly string EventNameFormat = "vmd3_video_{0}";
        internal static readonly string EventNiceNameFormat = "VMD 3: Video {0}";
    }
}
