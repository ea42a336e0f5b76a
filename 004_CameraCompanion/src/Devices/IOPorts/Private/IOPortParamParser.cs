/*
 * Turns a VAPIX parameter response into the device's list of I/O ports. RequestParameters names
 * what must be fetched: the input and output counts, plus usage, configurable flag, direction and
 * output pulse time for all ports. ParseValue walks the ports by zero-based index, reads those
 * values for each port and builds IOPort objects numbered from one.
 */
namespace CameraCompanion.Devices.IOPorts.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using CameraCompanion.Configuration.Caching;
    using Axis.Core.Logging;
    using Input = Axis.Vapix.Parameters.Input;
    using IOPortParameters = Axis.Vapix.Parameters.IOPort;
    using Output = Axis.Vapix.Parameters.Output;

    internal class IOPortParamParser : IDeviceParameterParser<IReadOnlyList<IOPort>>
    {
        private const string InputDirectionString = "input";
        private const string OutputDirectionString = "output";
        private const string YesString = "yes";

        private readonly IPulseTimeValueParser pulseTimeValueParser;
        public IOPortParamParser(IPulseTimeValueParser pulseTimeValueParser)
        {
            this.pulseTimeValueParser = pulseTimeValueParser;
        }

        public IReadOnlyList<string> RequestParameters => RequestParametersInternal;

        public IReadOnlyList<IOPort> ParseValue(NameValueCollection parameterResponse)
        {
            try
            {
                // GetPorts is a lazy iterator, so ToList must run inside the try for a bad
                // direction to be caught here.
                return GetPorts(parameterResponse).ToList().AsReadOnly();
            }
            catch (UnknownDirectionException exception)
            {
                Log.Error("Could not parse I/O ports. {0}", exception);
                // A single port with an unknown direction discards the whole list, not just that
                // port.
                return new List<IOPort>();
            }
        }

        private IEnumerable<IOPort> GetPorts(NameValueCollection result)
        {
            var nbrOfPorts = GetNbrOfPorts(result);

            for (var portIndex = 0; portIndex < nbrOfPorts; portIndex++)
            {
                var usage = result[IOPortParameters.I(portIndex).Usage];
                var direction = result[IOPortParameters.I(portIndex).Direction];
                var configurable = result[IOPortParameters.I(portIndex).Configurable];
                var pulseTime = pulseTimeValueParser.ParsePulseTimeString(result[IOPortParameters.I(portIndex).Output.PulseTime]);
                yield return CreatePort(portIndex, direction, configurable, usage, pulseTime);
            }
        }

        private static int GetNbrOfPorts(NameValueCollection result)
        {
            // TryParse leaves 0 for a missing or non-numeric value, so an absent count adds no
            // ports. For example, 2 inputs and 1 output give indexes 0 to 2.
            int.TryParse(result[Input.NbrOfInputs], out var inputs);
            int.TryParse(result[Output.NbrOfOutputs], out var outputs);
            return inputs + outputs;
        }

        private static IOPort CreatePort(int portIndex, string direction, string configurable, string usage, TimeSpan pulseTime)
        {
            // Direction must be input or output, in any letter case; any other value aborts
            // parsing.
            var isInput = direction.EqualsIgnoreCase(InputDirectionString);
            var isOutput = direction.EqualsIgnoreCase(OutputDirectionString);
            if (!isInput && !isOutput)
            {
                throw new UnknownDirectionException("Unexpected port direction");
            }

            // Only "yes", in any letter case, makes a port configurable.
            var configurableBool = configurable.EqualsIgnoreCase(YesString);

            // Parameters are indexed from 0 but ports are numbered from 1, so index 0 becomes port
            // 1.
            return new IOPort(portIndex + 1, isInput, configurableBool, usage, pulseTime);
        }

        private static readonly IReadOnlyList<string> RequestParametersInternal = new[]
            {
                Input.NbrOfInputs,
                Output.NbrOfOutputs,
                IOPortParameters.I_All.Usage,
                IOPortParameters.I_All.Configurable,
                IOPortParameters.I_All.Direction,
                IOPortParameters.I_All.Output.PulseTime,
            };

        private class UnknownDirectionException : Exception
        {
            public UnknownDirectionException(string message = null, Exception innerException = null)
                : base(message, innerException)
            {
            }
        }
    }
}
