/*
 * Parses a Vmd4 configuration XML document into a read-only list of configurations rather than a
 * single one.
 */
using CameraCompanion.Recordings.MotionDetection.Vmd4;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    internal interface IXmlParser
    {
        IReadOnlyList<Vmd4Configuration> ParseConfiguration(XDocument configurationXml);
    }
}
