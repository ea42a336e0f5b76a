/*
 * Reads the Vmd3Configuration for a single video source, selected by index, from a configuration
 * XML document.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal interface IXmlParser
    {
        Vmd3Configuration ParseConfiguration(XDocument configurationXml, int videoSourceIndex);
    }
}
