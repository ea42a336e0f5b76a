/*
 * Produces a new VMD 2 configuration document from a device-supplied template and a
 * Vmd2Configuration. The template is copied, and every namedObject element and every parameter
 * under any rule element is removed from the copy. Each non-empty area is then added back as a
 * polygon namedObject, together with an Include or Exclude parameter on the rule named
 * detection_0.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Axis.Core.Contracts;
    using Axis.Vapix;
    using CameraCompanion.Recordings.MotionDetection.Vmd2;

    /// <inheritdoc />
    internal class XmlBuilder : IXmlBuilder
    {
        /// <inheritdoc />
        public XDocument UpdateConfiguration(XDocument template, Vmd2Configuration newConfiguration)
        {
            Parameter.RequiresNotNull(template);
            Parameter.RequiresNotNull(newConfiguration);

            // The XDocument copy constructor makes a deep copy, so the removals below leave the
            // caller's template untouched.
            var xml = new XDocument(template);
            // Removing all named objects first means an area the user cleared disappears, and
            // areas do not pile up across repeated updates.
            xml.Descendants(XmlConstants.NamedObject).Remove();
            xml.Descendants(XmlConstants.Rule).Descendants(XmlConstants.Parameter).Remove();

            // An include area alone yields one namedObject named Detection Area and one parameter
            // with name Include and value Detection Area. With both areas empty, the rule is left
            // with no parameters.
            if (newConfiguration.IncludeArea.Any())
            {
                AddPolygonArea(xml, XmlConstants.DetectionArea, newConfiguration.IncludeArea);
                AddDetectionRule(xml, XmlConstants.Include, XmlConstants.DetectionArea);
            }

            if (newConfiguration.ExcludeArea.Any())
            {
                AddPolygonArea(xml, XmlConstants.ExcludeArea, newConfiguration.ExcludeArea);
                AddDetectionRule(xml, XmlConstants.Exclude, XmlConstants.ExcludeArea);
            }

            return xml;
        }

        private static void AddPolygonArea(XDocument configuration, string areaName, IEnumerable<PointF> points)
        {
            var namedObjects = configuration.Descendants(XmlConstants.NamedObjects).FirstOrDefault();
            if (namedObjects is null)
            {
                // A template without a namedObjects element stops the update with an exception
                // instead of silently dropping the area.
                throw new VapixProtocolException("Unable to find the named objects node", null);
            }

            namedObjects.Add(CreateArea(areaName, points));
        }

        private static void AddDetectionRule(XDocument configuration, string name, string value)
        {
            // Only the first rule whose name attribute is detection_0 receives the parameter.
            // Other rules stay without parameters after the removal above.
            var rule = configuration.Descendants(XmlConstants.Rule).FirstOrDefault(
                a => a.Attributes(XmlConstants.Name).Any(n => n.Value == XmlConstants.Detection0));
            if (rule is null)
            {
                throw new VapixProtocolException("Unable to find the rule node", null);
            }

            rule.Add(CreateParameter(name, value));
        }

        private static XElement CreateParameter(string name, string value)
        {
            return new XElement(
                XmlConstants.Parameter,
                new XAttribute(XmlConstants.Name, name),
                new XAttribute(XmlConstants.Value, value));
        }

        private static XElement CreateArea(string areaName, IEnumerable<PointF> points)
        {
            return new XElement(
                XmlConstants.NamedObject,
                new XAttribute(XmlConstants.Name, areaName),
                new XElement(
                    XmlConstants.Data,
                    new XAttribute(XmlConstants.KnownTypeName, XmlConstants.GeometryPolygon),
                    new XElement(XmlConstants.Polygon, CreatePolygonElementsFromPoints(points))));
        }

        private static IEnumerable<XElement> CreatePolygonElementsFromPoints(IEnumerable<PointF> points)
        {
            return points.Select(
                point => new XElement(
                    XmlConstants.Point,
                    new XAttribute(XmlConstants.X, point.X.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute(XmlConstants.Y, point.Y.ToString(CultureInfo.InvariantCulture))));
        }
    }
}
