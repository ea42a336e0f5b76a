/*
 * Reads the include and exclude polygons out of a VMD 2 configuration document. It finds the
 * namedObject elements named Detection Area and Exclude Area and collects the x and y attributes
 * of every point below them. An area that is absent yields an empty list.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Axis.Core.Contracts;
    using CameraCompanion.Recordings.MotionDetection.Vmd2;

    /// <inheritdoc />
    internal class XmlParser : IXmlParser
    {
        /// <inheritdoc />
        public Vmd2Configuration ParseConfiguration(XDocument configurationXml)
        {
            Parameter.RequiresNotNull(configurationXml);

            var includeArea = GetPointsForArea(configurationXml, XmlConstants.DetectionArea);
            var excludeArea = GetPointsForArea(configurationXml, XmlConstants.ExcludeArea);

            return new Vmd2Configuration(includeArea, excludeArea);
        }

        private static IEnumerable<PointF> GetPointsForArea(XContainer configurationXml, string areaName)
        {
            // Point elements at any depth under every matching namedObject are taken in document
            // order. ToList parses eagerly, so a bad point throws inside ParseConfiguration, where
            // the service wraps it, rather than during later enumeration.
            return configurationXml.Descendants(XmlConstants.NamedObject)
                .Where(a => a.Attributes(XmlConstants.Name).Any(n => n.Value == areaName))
                .Descendants(XmlConstants.Point)
                .Select(ParsePoint)
                .ToList();
        }

        private static PointF ParsePoint(XElement point)
        {
            return new PointF(
                ParseFloat(point.Attribute(XmlConstants.X)),
                ParseFloat(point.Attribute(XmlConstants.Y)));
        }

        private static float ParseFloat(XAttribute? attribute)
        {
            // A missing attribute, or text that is not a number under NumberStyles.Any with
            // invariant culture, throws XmlException instead of returning a default value.
            if (attribute is not null && float.TryParse(attribute.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var floatValue))
            {
                return floatValue;
            }

            throw new XmlException("Error while parsing point float");
        }
    }
}
