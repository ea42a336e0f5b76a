/*
 * Changes the output pulse time of a door station's I/O port and reports whether a new value was
 * written. It finds the port for the device and compares the current value with the requested one
 * in whole seconds. The new value is written in milliseconds, and only when the two differ. After
 * a successful write it refreshes the device's caches so later reads see the new setting.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices;
using CameraCompanion.LiveView.DoorStation;
using CameraCompanion.Wrappers.Vapix.Param;
using Parameters = Axis.Vapix.Parameters;
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.Devices.Private.DoorStation
{
    internal class DoorStationPulseTimeService : IDoorStationPulseTimeService
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IDoorStationPortFinder portFinder;
        private readonly ICacheRefreshService cacheRefreshService;

        public DoorStationPulseTimeService(IParamClientWrapper paramClientWrapper, IDoorStationPortFinder portFinder,
            ICacheRefreshService cacheRefreshService)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.portFinder = portFinder;
            this.cacheRefreshService = cacheRefreshService;
        }

        public async Task<bool> SetPulseTimeParameterAsync(Device device, TimeSpan pulseTime, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            // Zero is allowed; a negative time fails this check.
            Parameter.Requires(pulseTime.TotalSeconds >= 0);

            var ioPort = await portFinder.TryGetDoorStationPortAsync(device.SerialNumber);

            if (ioPort == null)
            {
                Log.Warn($"Could not find IO Port for {device}");
                return false;
            }

            var oldPulseTimeInSeconds = ioPort.PulseTimeInSeconds;
            // Math.Round uses banker's rounding here, so 2.5 s becomes 2 and 3.5 s becomes 4. A
            // request of 2.4 s against a port already at 2 s counts as no change and writes
            // nothing.
            var newPulseTimeInSeconds = (uint) Math.Round(pulseTime.TotalSeconds, 0);

            if (oldPulseTimeInSeconds == newPulseTimeInSeconds)
            {
                Log.Debug($"No change to pulse time value for {device}");
                return false;
            }

            var newPulseTimeParameter = GeneratePulseTimeParameter(ioPort, pulseTime);
            await paramClientWrapper.SetParametersAsync(device, newPulseTimeParameter, ct);

            await cacheRefreshService.RefreshCachesAsync(device.SerialNumber, true);
            Log.Info("Successfully updated door station pulse time setting from " +
                     $"{oldPulseTimeInSeconds} to {newPulseTimeInSeconds}");

            return true;
        }

        private static NameValueCollection GeneratePulseTimeParameter(IOPort ioPort, TimeSpan pulseTime)
        {
            // The written value keeps millisecond precision, so 1.25 s is sent as 1250, even
            // though the comparison above used whole seconds.
            var newPulseTimeInMilliseconds = (int) Math.Round(pulseTime.TotalMilliseconds, 0);
            var newPulseTimeAsString = newPulseTimeInMilliseconds.ToString(CultureInfo.CurrentCulture);

            // The parameter group index is PortIndex minus one, so port 1 writes the group at
            // index 0.
            return new NameValueCollection
            {
                {Axis.Vapix.Parameters.IOPort.I(ioPort.PortIndex - 1).Output.PulseTime, newPulseTimeAsString}
            };
        }
    }
}
