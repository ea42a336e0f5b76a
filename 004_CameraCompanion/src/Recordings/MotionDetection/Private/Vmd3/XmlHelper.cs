/*
 * Finds the ruleEngine element for a 0-based video source index by matching any analyticSource
 * descendant whose value attribute equals the index plus one, e.g. index 0 matches "1". It returns
 * the first match when several match, and null when none does.
 */
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal static class XmlHelper
    {
        internal static XElement GetElementForVideoSourceIndex(XContainer configurationXml, int videoSourceIndex)
        {
            var imageSourceString = (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture);

            return configurationXml
                .Descendants(XmlConstants.RuleEngine)
                .FirstOrDefault(element => element.Descendants(XmlConstants.AnalyticSource).Any(e => e.Attribute(XmlConstants.Value).Value == imageSourceString));
        }
    }
}
