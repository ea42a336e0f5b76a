/*
 * Estimates how far the local clock is ahead of a device's clock and uses that estimate to derive
 * stop times for recordings the device reports without one. GetTimeDifferenceAsync produces the
 * difference that callers later pass into GetAdjustedStopTime.
 */
namespace CameraCompanion.Recordings.Private
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.TimeSettings;
    using global::Common.Extensions;

    internal class TimeDifferenceHelper : ITimeDifferenceHelper
    {
        private readonly ITimeSource timeSource;
        private readonly IProductTypeService productTypeService;
        private readonly IDateTimeService dateTimeService;

        public TimeDifferenceHelper(
            ITimeSource timeSource,
            IProductTypeService productTypeService,
            IDateTimeService dateTimeService)
        {
            this.timeSource = timeSource;
            this.productTypeService = productTypeService;
            this.dateTimeService = dateTimeService;
        }

        public async Task<TimeSpan> GetTimeDifferenceAsync(Device device, CancellationToken ct)
        {
            using (Log.CreateDisposableContext(null))
            {
                // The stopwatch also times the product type lookup, so the estimated delay
                // includes that call as well as the date-time request.
                var networkDelayStopWatch = Stopwatch.StartNew();

                var productType = await this.productTypeService.GetAsync(device.SerialNumber);
                var dateTimeResult = await this.dateTimeService.GetDateTimeAsync(device, productType, ct);

                if (!dateTimeResult.TryGetResponse(out var cameraTime))
                {
                    Log.Info(FormattableStringFactory.Create("Could not get time for {0}, returning {1}.", device, TimeSpan.Zero));
                    // When the device time can't be read, zero is returned, so later stop-time
                    // adjustments apply no clock correction.
                    return TimeSpan.Zero;
                }

                networkDelayStopWatch.Stop();

                var localTime = this.timeSource.GetLocalTime();
                // Half of the round trip is taken as the one-way delay. For example, 200 ms
                // elapsed gives a 100 ms correction. Elapsed is used, not ElapsedTicks, since
                // Stopwatch ticks equal TimeSpan ticks only when Stopwatch.Frequency is 10 MHz.
                var estimatedNetworkDelay = TimeSpan.FromTicks(networkDelayStopWatch.Elapsed.Ticks / 2);
                // A positive result means the local clock is ahead of the device's. For example,
                // local 12:00:05, estimated delay 0.1 s and camera 12:00:00 give 4.9 s.
                var timeDifference = localTime - estimatedNetworkDelay - cameraTime;

                Log.Info(FormattableStringFactory.Create("{0} has time difference of {1}.", device, timeDifference));

                return timeDifference;
            }
        }

        /// <summary>
        /// When a stop time is present it is returned unchanged. Otherwise the stop time is the
        /// search time minus the clock difference, corrected by any gap between local and recording
        /// UTC offsets.
        /// </summary>
        public DateTime GetAdjustedStopTime(DateTime searchTime, DateTime startTime, DateTimeOffset startTimeLocal, DateTime? stopTime, TimeSpan timeDifference)
        {
            if (stopTime == null)
            {
                // Suppose the local zone is at +2 h at the start time and the recording's local
                // offset is +1 h. This gives 1 h, so a 5 s difference becomes 5 s - 1 h, and the
                // result is searchTime + 59 min 55 s.
                var offsetSinceLocalMidnight =
                    this.timeSource.LocalTimeZoneInfo.GetUtcOffset(startTime) - startTimeLocal.Offset;
                var truncatedTimeDifference = timeDifference - offsetSinceLocalMidnight;
                return searchTime - truncatedTimeDifference;
            }

            return stopTime.Value;
        }
    }
}
