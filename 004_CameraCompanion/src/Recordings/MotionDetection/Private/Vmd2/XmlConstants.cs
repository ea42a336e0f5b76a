/*
 * Element names, attribute names and fixed values of the VMD 2 configuration XML, shared by
 * XmlParser and XmlBuilder so both read and write the same structure. Changing one value changes
 * reading and writing at once.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    /// <summary>
    ///     Constants used with XML parser and builder.
    /// </summary>
    internal class XmlConstants
    {
        internal static readonly string NamedObject = "namedObject";
        internal static readonly string NamedObjects = "namedObjects";
        /// <summary>
        /// Used both as the name of the include namedObject and as the value of the Include rule
        /// parameter that refers to it. ExcludeArea plays the same two roles for the exclude
        /// polygon.
        /// </summary>
        internal static readonly string DetectionArea = "Detection Area";
        internal static readonly string ExcludeArea = "Exclude Area";
        internal static readonly string Point = "point";
        internal static readonly string Name = "name";
        internal static readonly string Value = "value";
        internal static readonly string Include = "Include";
        internal static readonly string Exclude = "Exclude";
        internal static readonly string Polygon = "polygon";
        internal static readonly string Parameter = "parameter";
        internal static readonly string Data = "data";
        internal static readonly string KnownTypeName = "knownTypeName";
        internal static readonly string GeometryPolygon = "geometry.polygon";
        internal static readonly string Rule = "rule";
        internal static readonly string Detection0 = "detection_0";
        internal static readonly string X = "x";
        internal static readonly string Y = "y";
    }
}
