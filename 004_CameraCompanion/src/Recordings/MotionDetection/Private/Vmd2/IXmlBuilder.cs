/*
 * Produces an updated XML document by applying a Vmd2Configuration to a template document.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    internal interface IXmlBuilder
    {
        XDocument UpdateConfiguration(XDocument template, Vmd2Configuration newConfiguration);
    }
}
