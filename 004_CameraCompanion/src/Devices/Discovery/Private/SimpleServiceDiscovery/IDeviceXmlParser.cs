using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.DeviceXmlParser"/> that its callers use.
    /// </summary>
    internal interface IDeviceXmlParser
    {
        DiscoveredSsdpDevice GetDevice(string deviceDescriptionXml, Uri sourceUri);
    }
}
