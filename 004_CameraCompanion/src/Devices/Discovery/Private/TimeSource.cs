/*
 * Returns the current local and UTC time from the system clock.
 */
using System;

namespace CameraCompanion.Devices.Discovery.Private
{
    internal class TimeSource : ITimeSource
    {
        public DateTime GetLocalTime()
        {
            return DateTime.Now;
        }

        public DateTime GetUtcTime()
        {
            return DateTime.UtcNow;
        }
    }
}
