/*
 * Applies a whole sequence of Vmd4Configuration objects to an XML document and returns the updated
 * document.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd4;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    internal interface IXmlBuilder
    {
        XDocument UpdateConfiguration(XDocument document, IEnumerable<Vmd4Configuration> newConfiguration);
    }
}
