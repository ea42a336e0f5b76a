/*
 * Builds VMD3 configuration XML by editing the ruleEngine block that belongs to one video source.
 * UpdateConfiguration copies the document, finds the block for the index, empties its named
 * objects and rule parameters, then re-adds them from a Vmd3Configuration. Each area or number
 * becomes a namedObject under namedObjects and is linked by a parameter on the detection_0 rule.
 * EnableConfigurationsForAllSources instead walks indexes 0 to count-1, enabling blocks that exist
 * and appending blocks built from the embedded default configuration where none exist. Missing
 * namedObjects, ruleEngines or detection_0 nodes raise VapixProtocolException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Axis.Core.Contracts;
using Axis.Vapix;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.MotionDetection.Vmd3;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class XmlBuilder : IXmlBuilder
    {
        public XDocument UpdateConfiguration(XDocument document, Vmd3Configuration newConfiguration, int videoSourceIndex)
        {
            Parameter.RequiresNotNull(document, "UpdateConfiguration");
            Parameter.RequiresNotNull(newConfiguration, "UpdateConfiguration");
            Parameter.Requires(videoSourceIndex >= 0, "UpdateConfiguration");

            // Working on a copy leaves the caller's document unchanged; the returned value is the
            // copy's Document, not the input.
            var configuration = GetElementForVideoSourceIndex(new XDocument(document), videoSourceIndex);
            
            // Clearing first makes the rebuild complete rather than additive, so calling this
            // twice with the same configuration gives the same XML.
            ClearConfiguration(configuration);

            AddDetectionAreaToConfiguration(configuration, newConfiguration.DetectionArea);
            AddExcludeAreasToConfiguration(configuration, newConfiguration.ExcludeAreas);
            AddObjectDurationToConfiguration(configuration, newConfiguration.ObjectDuration);
            AddObjectWidthToConfiguration(configuration, newConfiguration.ObjectWidth);
            AddObjectHeightToConfiguration(configuration, newConfiguration.ObjectHeight);
            AddTraveledDistanceToConfiguration(configuration, newConfiguration.TraveledDistance);
            AddVisualConfirmationToConfiguration(configuration, newConfiguration.VisualConfirmation);
            // The clear above also removed the Channel parameter along with the other rule
            // parameters, so it is added back here.
            AddChannelToConfiguration(configuration, videoSourceIndex);
            SetEnabledStatusToConfiguration(configuration);

            return configuration.Document;
        }

        public XDocument EnableConfigurationsForAllSources(XContainer container, int videoSourceCount)
        {
            Parameter.RequiresNotNull(container, "EnableConfigurationsForAllSources");

            // Folds over the indexes, passing the same container to each step. Unlike
            // UpdateConfiguration this mutates the input, so callers that compare before and after
            // must copy it first. A count of 0 leaves the container unchanged.
            return Enumerable.Range(0, videoSourceCount).Aggregate<int, XContainer>(container, EnableConfiguration).Document;
        }

        private static XDocument EnableConfiguration(XContainer container, int videoSourceIndex)
        {
            var ruleEngineElement = XmlHelper.GetElementForVideoSourceIndex(container, videoSourceIndex);

            if (ruleEngineElement == null)
            {
                // No block exists for this source yet, so a fresh default block is appended to the
                // first ruleEngines element.
                ruleEngineElement = CreateConfigurationForVideoSource(videoSourceIndex);

                var ruleEnginesElement = container.Descendants(XmlConstants.RuleEngines).FirstOrDefault();

                if (ruleEnginesElement == null)
                {
                    throw new VapixProtocolException("ruleEngines element missing.", null);
                }

                ruleEnginesElement.Add(ruleEngineElement);
            }
            else
            {
                // An existing block keeps its content and is only switched to enabled.
                ruleEngineElement.SetAttributeValue(XmlConstants.Status, XmlConstants.Enabled);
            }

            return container.Document;
        }

        private static XElement CreateConfigurationForVideoSource(int videoSourceIndex)
        {
            // Parsed fresh on each call, so every new source gets its own element tree.
            var configurationDocument = XDocument.Parse(Resources.DefaultVmd3Configuration);

            // The XML numbers sources from 1: index 0 writes 1 into analyticSource, the Channel
            // parameter, and the event name and nicename.
            var videoSourceNumber = videoSourceIndex + 1;

            configurationDocument.Descendants(XmlConstants.AnalyticSource).First().SetAttributeValue(XmlConstants.Value, videoSourceNumber);

            configurationDocument.Descendants(XmlConstants.Parameter)
                .First(d => (string)d.Attribute(XmlConstants.Name) == XmlConstants.Channel)
                .SetAttributeValue(XmlConstants.Value, videoSourceNumber);

            var eventElement = configurationDocument.Descendants(XmlConstants.Event).First();
            // For index 1 this gives name "vmd3_video_2" and nicename "VMD 3: Video 2".
            eventElement.SetAttributeValue(XmlConstants.Name, XmlConstants.EventNameFormat.FormatInvariant(videoSourceNumber));
            eventElement.SetAttributeValue(XmlConstants.NiceName, XmlConstants.EventNiceNameFormat.FormatInvariant(videoSourceNumber));

            return configurationDocument.Root;
        }

        private static XElement GetElementForVideoSourceIndex(XContainer configurationXml, int videoSourceIndex)
        {
            var ruleEngineElement = XmlHelper.GetElementForVideoSourceIndex(configurationXml, videoSourceIndex);

            // Unlike EnableConfiguration, a missing block is an error here because an update needs
            // an existing block to edit.
            if (ruleEngineElement == null)
            {
                throw new VapixProtocolException("Configuration for video source index {0} does not exist.".FormatInvariant(videoSourceIndex), null);
            }

            return ruleEngineElement;
        }

        private static void ClearConfiguration(XContainer configuration)
        {
            // Removes every namedObject inside this block, not only the ones this builder writes,
            // and every parameter under any rule in it.
            configuration.Descendants(XmlConstants.NamedObject).Remove();
            configuration.Descendants(XmlConstants.Rule).Descendants(XmlConstants.Parameter).Remove();
        }

        private static void AddDetectionAreaToConfiguration(XContainer configuration, IEnumerable<PointF> detectionArea)
        {
            AddPolygonArea(configuration, XmlConstants.DetectionArea, detectionArea);
            AddDetectionRule(configuration, XmlConstants.IncludeArea, XmlConstants.DetectionArea);
        }

        private static void AddExcludeAreasToConfiguration(XContainer configuration,
            IEnumerable<IEnumerable<PointF>> excludeAreas)
        {
            // Exclude areas are numbered from 1 in both the object name and the rule parameter:
            // the first area becomes namedObject "Exclude Area 1", linked by parameter
            // ExcludeArea1 with value "Exclude Area 1".
            foreach (var itemWithIndex in excludeAreas.Select((excludeArea, index) => new { excludeArea, index }))
            {
                AddPolygonArea(configuration,
                    XmlConstants.ExcludeAreaFormat.FormatInvariant(itemWithIndex.index + 1), itemWithIndex.excludeArea);

                AddDetectionRule(configuration,
                    XmlConstants.ExcludeAreaAttributeFormat.FormatInvariant(itemWithIndex.index + 1),
                    XmlConstants.ExcludeAreaFormat.FormatInvariant(itemWithIndex.index + 1));
            }
        }

        private static void AddObjectDurationToConfiguration(XContainer configuration, int objectDuration)
        {
            AddIntegerValue(configuration, XmlConstants.ObjectDuration, objectDuration);
            AddDetectionRule(configuration, XmlConstants.Time, XmlConstants.ObjectDuration);
        }

        private static void AddObjectWidthToConfiguration(XContainer configuration, int objectWidth)
        {
            AddIntegerValue(configuration, XmlConstants.ObjectWidth, objectWidth);
            AddDetectionRule(configuration, XmlConstants.Width, XmlConstants.ObjectWidth);
        }

        private static void AddObjectHeightToConfiguration(XContainer configuration, int objectHeight)
        {
            AddIntegerValue(configuration, XmlConstants.ObjectHeight, objectHeight);
            AddDetectionRule(configuration, XmlConstants.Height, XmlConstants.ObjectHeight);
        }

        private static void AddTraveledDistanceToConfiguration(XContainer configuration, int traveledDistance)
        {
            AddIntegerValue(configuration, XmlConstants.TraveledDistance, traveledDistance);
            AddDetectionRule(configuration, XmlConstants.Distance, XmlConstants.TraveledDistance);
        }

        private static void AddVisualConfirmationToConfiguration(XContainer configuration, bool visualConfirmation)
        {
            // Stored as core.int: true becomes 1 and false becomes 0.
            AddIntegerValue(configuration, XmlConstants.VisualDuration, visualConfirmation ? 1 : 0);
            AddDetectionRule(configuration, XmlConstants.Duration, XmlConstants.VisualDuration);
        }

        private static void AddChannelToConfiguration(XContainer configuration, int videoSourceIndex)
        {
            // Unlike the other rule parameters, Channel holds the 1-based source number itself,
            // e.g. "3" for index 2, instead of naming a namedObject.
            AddDetectionRule(
                configuration, 
                XmlConstants.Channel, 
                (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture));
        }

        private static void AddPolygonArea(XContainer container, string areaName, IEnumerable<PointF> points)
        {
            GetNamedObjects(container).Add(CreateArea(areaName, points));
        }

        private static void AddIntegerValue(XContainer configuration, string name, int value)
        {
            GetNamedObjects(configuration).Add(CreateInteger(name, value));
        }

        private static XElement GetNamedObjects(XContainer configuration)
        {
            // Only the first namedObjects element in the block receives new objects.
            var namedObjectsElement = configuration.Descendants(XmlConstants.NamedObjects).FirstOrDefault();

            if (namedObjectsElement == null)
            {
                throw new VapixProtocolException("Unable to find the named objects node.", null);
            }

            return namedObjectsElement;
        }

        private static XElement CreateArea(string areaName, IEnumerable<PointF> points)
        {
            // Produces namedObject(name) > data(knownTypeName=geometry.polygon) > polygon > point
            // elements, with one point per input point, in input order.
            return new XElement(XmlConstants.NamedObject, 
                new XAttribute(XmlConstants.Name, areaName),
                new XElement(XmlConstants.Data,
                    new XAttribute(XmlConstants.KnownTypeName, XmlConstants.GeometryPolygon),
                    new XElement(XmlConstants.Polygon,
                        CreatePolygonElementsFromPoints(points))));
        }

        private static XElement CreateInteger(string name, int value)
        {
            return new XElement(XmlConstants.NamedObject, 
                new XAttribute(XmlConstants.Name, name),
                new XElement(XmlConstants.Data,
                    new XAttribute(XmlConstants.KnownTypeName, XmlConstants.CoreInt),
                    new XElement(XmlConstants.Int, 
                        new XAttribute(XmlConstants.Value, value.ToString(CultureInfo.InvariantCulture)))));
        }

        private static IEnumerable<XElement> CreatePolygonElementsFromPoints(IEnumerable<PointF> points)
        {
            // Coordinates are written with the invariant culture, so a decimal comma never
            // appears: 0.5 stays "0.5".
            return points.Select(point => 
                new XElement(XmlConstants.Point, 
                    new XAttribute(XmlConstants.X, point.X.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute(XmlConstants.Y, point.Y.ToString(CultureInfo.InvariantCulture))));
        }

        private static void AddDetectionRule(XContainer configuration, string name, string value)
        {
            // Every rule parameter goes to the first rule named detection_0 in the block; other
            // rules are not written to.
            var detectionRuleElement = configuration.Descendants(XmlConstants.Rule)
                .FirstOrDefault(element => 
                    element.Attributes(XmlConstants.Name).Any(n => n.Value == XmlConstants.Detection0));

            if (detectionRuleElement == null)
            {
                throw new VapixProtocolException("Unable to find the rule node.", null);
            }

            detectionRuleElement.Add(CreateParameter(name, value));
        }

        private static XElement CreateParameter(string name, string value)
        {
            return new XElement(XmlConstants.Parameter, 
                new XAttribute(XmlConstants.Name, name),
                new XAttribute(XmlConstants.Value, value));
        }

        private static void SetEnabledStatusToConfiguration(XElement configuration)
        {
            // Writes status=enabled on the ruleEngine element itself, so updating a block also
            // enables it.
            configuration.SetAttributeValue(XmlConstants.Status, XmlConstants.Enabled);
        }
    }
}
