/*
 * Declares an internal clock abstraction giving local and UTC time separately.
 */
using System;

namespace CameraCompanion.Devices.Discovery.Private
{
    internal interface ITimeSource
    {
        DateTime GetLocalTime();
        DateTime GetUtcTime();
    }
}
