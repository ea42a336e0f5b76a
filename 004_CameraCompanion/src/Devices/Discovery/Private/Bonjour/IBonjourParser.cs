using Axis.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System;
using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
using global::Common.Net;

namespace CameraCompanion.Devices.Discovery.Private.Bonjour
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.Bonjour.Private.BonjourParser"/> that its callers use.
    /// </summary>
    internal interface IBonjourParser
    {
        BonjourDevice Parse(byte[] data, IEnumerable<IBonjourSearchInfo> infos);
    }
}
