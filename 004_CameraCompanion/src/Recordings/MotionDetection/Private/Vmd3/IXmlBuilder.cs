/*
 * Builds Vmd3 XML in one of two ways: it enables configurations for a given count of video
 * sources, or it writes one configuration at a source index.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal interface IXmlBuilder
    {
        XDocument EnableConfigurationsForAllSources(XContainer container, int videoSourceCount);
        XDocument UpdateConfiguration(XDocument document, Vmd3Configuration newConfiguration, int videoSourceIndex);
    }
}
