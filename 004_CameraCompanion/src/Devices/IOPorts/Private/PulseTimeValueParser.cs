/*
 * Turns a raw pulse-time parameter string into a TimeSpan. Empty, whitespace or "0" values map to
 * a default of 7 seconds. A value ending in a digit is read as whole milliseconds. Otherwise the
 * last character is taken as a unit suffix, 's' for seconds or 'h' for hundredths of a second, and
 * is applied to the leading digits.
 */
using System;
using System.Linq;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.Devices.IOPorts.Private
{
    /// <summary>
    /// Convert a string value int to Timespan with a different way of register value on camera 
    /// </summary>
    internal sealed class PulseTimeValueParser : IPulseTimeValueParser
    {
        private const char TimeUnitSeconds = 's';
        private const char TimeUnitHundredthsOfASecond = 'h';
        private const int DefaultPortPulseTime = 7;

        ///<inheritdoc/>
        public TimeSpan ParsePulseTimeString(string  pulseTimeRaw)
        {
            if (string.IsNullOrWhiteSpace(pulseTimeRaw) || pulseTimeRaw == "0")
            {
                return TimeSpan.FromSeconds(DefaultPortPulseTime);
            }

            var timeUnit = pulseTimeRaw.Last();
            if (char.IsDigit(timeUnit))
            {
                // A digit-only string such as "500" gives 500 ms; a value too large for int fails
                // to parse and falls back to the 7 second default below.
                if(int.TryParse(pulseTimeRaw, out int pulseTimeRawMilliSeconds))
                {
                    return TimeSpan.FromMilliseconds(pulseTimeRawMilliSeconds);
                }

                return TimeSpan.FromSeconds(DefaultPortPulseTime);
            }
            else
            {
                return ParsePulseTimeWithTimeUnit( pulseTimeRaw,  timeUnit);
            }
        }

        private static TimeSpan ParsePulseTimeWithTimeUnit(string pulseTimeRaw, char timeUnit)
        {
            TimeSpan pulseTime;

            // Only the leading digits are read, so "25h" gives 25. A string with no leading
            // digits, such as "h" or "-5s", yields an empty string, which fails to parse and
            // throws.
            if (!int.TryParse(new string(pulseTimeRaw.TakeWhile(char.IsDigit).ToArray()), out var pulseTimeValue))
            {
                throw new VapixException("Pulse time (Output.PulseTime) parameter could not be parsed");
            }

            switch (timeUnit)
            {
                case TimeUnitHundredthsOfASecond:
                    // Dividing by 100.0 keeps the fraction: "25h" becomes 0.25 seconds, while
                    // integer division would give 0.
                    pulseTime = TimeSpan.FromSeconds(pulseTimeValue / 100.0);
                    break;
                case TimeUnitSeconds:
                    pulseTime = TimeSpan.FromSeconds(pulseTimeValue);
                    break;
                default:
                    // Any other suffix is logged with the raw value and then throws, so a port
                    // with such a value has no pulse time.
                    Log.Warn($"Unknown time unit type, value was {pulseTimeRaw}");
                    throw new VapixException("Pulse time (Output.PulseTime) parameter has unknown unit type");
            }

            return pulseTime;
        }
    }
}
