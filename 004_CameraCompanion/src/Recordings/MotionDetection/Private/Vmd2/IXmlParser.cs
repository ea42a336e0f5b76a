/*
 * Turns a Vmd2 configuration XML document into a Vmd2Configuration.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    internal interface IXmlParser
    {
        Vmd2Configuration ParseConfiguration(XDocument configurationXml);
    }
}
