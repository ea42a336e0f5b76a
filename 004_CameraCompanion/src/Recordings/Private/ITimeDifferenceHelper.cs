/*
 * Gets a device's time difference asynchronously, and computes an adjusted stop time from search,
 * start and optional stop times plus a time difference.
 */
using CameraCompanion.Devices;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Private
{
    internal interface ITimeDifferenceHelper
    {
        Task<TimeSpan> GetTimeDifferenceAsync(Device device, CancellationToken ct);

        DateTime GetAdjustedStopTime(DateTime searchTime, DateTime startTime, DateTimeOffset startTimeLocal, DateTime? stopTime, TimeSpan timeDifference);
    }
}
