using Axis.Core.Logging;
using Axis.Vapix;
using System.Linq;
using System;

namespace CameraCompanion.Devices.IOPorts
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.IOPorts.Private.PulseTimeValueParser"/> that its callers use.
    /// </summary>
    public interface IPulseTimeValueParser
    {
        TimeSpan ParsePulseTimeString(string pulseTimeRaw);
    }
}
