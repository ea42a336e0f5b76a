/*
 * Parses a motion-detection configuration XML document into a Vmd3Configuration for one video
 * source. ParseConfiguration first narrows the document to that source's element, and every later
 * lookup searches only inside it, so settings from other sources are never read. Areas are point
 * lists gathered from named objects, and numeric settings come from the first integer element
 * under a named object. Any missing required value or unparsable number ends in an XmlException,
 * so callers handle malformed input as one exception type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class XmlParser : IXmlParser
    {
        /// <summary>
        /// Fails fast on a null document or a negative index before any lookup. The constructor
        /// arguments are evaluated left to right, so the first missing or invalid value stops
        /// parsing with its own XmlException.
        /// </summary>
        public Vmd3Configuration ParseConfiguration(XDocument configurationXml, int videoSourceIndex)
        {
            RequiresNotNull(configurationXml);
            Requires(videoSourceIndex >= 0);

            var element = GetElementForVideoSourceIndex(configurationXml, videoSourceIndex);
            return new Vmd3Configuration(GetPointsForArea(element, XmlConstants.DetectionArea),
                                         GetExcludeAreas(element),
                                         GetIntegerForNamedObject(element, XmlConstants.ObjectDuration),
                                         GetIntegerForNamedObject(element, XmlConstants.ObjectWidth),
                                         GetIntegerForNamedObject(element, XmlConstants.ObjectHeight),
                                         GetIntegerForNamedObject(element, XmlConstants.TraveledDistance),
                                         GetVisualConfirmationValue(element));
        }

        private static XElement GetElementForVideoSourceIndex(XContainer configurationXml, int videoSourceIndex)
        {
            var element = XmlHelper.GetElementForVideoSourceIndex(configurationXml, videoSourceIndex);
            // A null from the helper means the document has no section for this index, and that is
            // reported as an XmlException instead of being returned.
            if (element == null)
            {
                throw new XmlException("Configuration for video source index {0} does not exist.".FormatInvariant(videoSourceIndex));
            }

            return element;
        }

        /// <summary>
        /// Builds one point list per exclude-area name. ToList runs the parsing now, so bad
        /// coordinates throw here and not later during enumeration.
        /// </summary>
        private static IEnumerable<IEnumerable<PointF>> GetExcludeAreas(XContainer configurationXml)
        {
            return GetExcludeAreaNames(configurationXml).Select(excludeArea =>
            {
                return GetPointsForArea(configurationXml, excludeArea);
            }).ToList();
        }

        private static IEnumerable<string> GetExcludeAreaNames(XContainer configurationXml)
        {
            // Every named object is expected to carry a name attribute, since its value is read
            // directly. A name that appears twice is returned twice.
            return configurationXml.Descendants(XmlConstants.NamedObject)
                .Where(IsExludeAreaElement)
                .Select(element => element.Attribute(XmlConstants.Name).Value)
                .ToList();
        }

        private static bool IsExludeAreaElement(XElement element)
        {
            // Ordinal prefix match: any name that begins with the exclude-area constant counts,
            // compared case-sensitively and without culture rules.
            return element.Attribute(XmlConstants.Name).Value.StartsWith(XmlConstants.ExcludeArea, StringComparison.Ordinal);
        }

        /// <summary>
        /// Points are collected from every named object with exactly this name, at any depth below
        /// it. An unknown area name gives an empty list rather than an exception, unlike the
        /// integer lookups.
        /// </summary>
        private static IEnumerable<PointF> GetPointsForArea(XContainer configurationXml, string areaName)
        {
            return configurationXml.Descendants(XmlConstants.NamedObject)
                                   .Where(a => a.Attribute(XmlConstants.Name).Value == areaName)
                                   .Descendants(XmlConstants.Point)
                                   .Select(ParsePoint)
                                   .ToList();
        }

        /// <summary>
        /// Only the first integer element under the matching named objects is used, and any further
        /// ones are ignored.
        /// </summary>
        private static int GetIntegerForNamedObject(XContainer configurationXml, string namedObjectName)
        {
            var integerElement = configurationXml.Descendants(XmlConstants.NamedObject)
                                               .Where(a => a.Attribute(XmlConstants.Name).Value == namedObjectName)
                                               .Descendants(XmlConstants.Int)
                                               .FirstOrDefault();

            // Integer settings are required, so a missing named object, or one without an integer
            // child, stops parsing.
            if (integerElement == null)
            {
                throw new XmlException("Integer value for named object or named object itself does not exist: {0}.".FormatInvariant(namedObjectName));
            }

            return ParseInt(integerElement);
        }

        private static bool GetVisualConfirmationValue(XContainer configurationXml)
        {
            var visualConfirmationElement = configurationXml.Descendants(XmlConstants.NamedObject)
                                                            .Where(a => a.Attribute(XmlConstants.Name).Value == XmlConstants.VisualDuration)
                                                            .Descendants(XmlConstants.Int)
                                                            .FirstOrDefault();

            if (visualConfirmationElement == null)
            {
                throw new XmlException("Visual confirmation value does not exist.");
            }

            return ParseBool(visualConfirmationElement);
        }

        private static PointF ParsePoint(XElement element)
        {
            return new PointF(ParseFloat(element.Attribute(XmlConstants.X)),
                              ParseFloat(element.Attribute(XmlConstants.Y)));
        }

        /// <summary>
        /// NumberStyles.Any with the invariant culture accepts signs, exponents and thousands
        /// separators, so "1,000.5" parses to 1000.5 whatever the machine's locale. A missing
        /// attribute or unparsable text throws.
        /// </summary>
        private static Single ParseFloat(XAttribute attribute)
        {
            if (attribute != null && Single.TryParse(attribute.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            throw new XmlException("Error while parsing string to float.");
        }

        private static int ParseInt(XElement element)
        {
            return ParseInt(element.Attribute(XmlConstants.Value));
        }

        private static bool ParseBool(XElement element)
        {
            var result = ParseInt(element.Attribute(XmlConstants.Value));

            // Only 0 and 1 are valid. For example, 2 parses as an integer but is rejected here.
            if (result != 0 && result != 1)
            {
                throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Invalid visual confirmation value: {0}.", result));
            }

            return result == 1 ? true : false;
        }

        private static int ParseInt(XAttribute attribute)
        {
            if (attribute != null && Int32.TryParse(attribute.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            throw new XmlException("Error while parsing string to int.");
        }
    }
}
