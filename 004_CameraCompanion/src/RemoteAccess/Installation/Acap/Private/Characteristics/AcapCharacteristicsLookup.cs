/*
 * Reads a device's system architecture and embedded development version parameters in one request
 * and turns them into the matching AcapCharacteristics subclass. A missing parameter, an
 * unparseable version or an unrecognized architecture each produce
 * UnknownArchitectureCharacteristics instead of an exception. The architecture is matched by
 * case-insensitive substring checks in a fixed order. The parsed version is passed into the chosen
 * subclass.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Parameters.Properties;
using CameraCompanion.Devices;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private.Characteristics
{
    internal class AcapCharacteristicsLookup : IAcapCharacteristicsLookup
    {
        private readonly IParamClientWrapper paramClientWrapper;

        /// <summary>
        /// Both names are requested together, so one call returns the values that
        /// ParseParameterResult later reads back by the same keys.
        /// </summary>
        private readonly string[] vapixParameters =
        {
            Axis.Vapix.Parameters.Properties.System.Architecture,
            Axis.Vapix.Parameters.Properties.EmbeddedDevelopment.Version
        };

        public AcapCharacteristicsLookup(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task<AcapCharacteristics> GetAcapCharacteristicsAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var result = await paramClientWrapper.GetParametersAsync(device, vapixParameters, ct);
            return ParseParameterResult(result, device);
        }

        private static AcapCharacteristics ParseParameterResult(NameValueCollection resultParameters, Device device)
        {
            var architecture = resultParameters[Axis.Vapix.Parameters.Properties.System.Architecture];
            var embeddedVersionString = resultParameters[EmbeddedDevelopment.Version];
            // If either value is absent from the response, the device is treated as an unknown
            // architecture without logging.
            if (architecture == null || embeddedVersionString == null)
            {
                return new UnknownArchitectureCharacteristics();
            }

            // InvariantCulture keeps the decimal point fixed, so "1.3" parses as 1.3 whatever the
            // machine's locale.
            var couldParseEmbeddedVersion = double.TryParse(embeddedVersionString, NumberStyles.Number, CultureInfo.InvariantCulture, out var embeddedVersion);

            if (!couldParseEmbeddedVersion)
            {
                Log.Warn("Failed to parse the embedded development version from {0}. ", device);
                return new UnknownArchitectureCharacteristics();
            }
            
            return ParseArchitecture(architecture, embeddedVersion);
        }

        private static AcapCharacteristics ParseArchitecture(string architecture, double embeddedVersion)
        {
            // The order of these checks matters because they are substring matches. "armv7hf" must
            // be tested before "armv7"; otherwise an armv7hf device would take the plain ARMv7
            // branch and its package.
            if (architecture.Contains("armv6", StringComparison.OrdinalIgnoreCase))
            {
                return new ArmV6AcapCharacteristics(embeddedVersion);
            }

            if (architecture.Contains("armv7hf", StringComparison.OrdinalIgnoreCase))
            {
                return new ArmV7HfAcapCharacteristics(embeddedVersion);
            }
            
            if (architecture.Contains("armv7", StringComparison.OrdinalIgnoreCase))
            {
                return new ArmV7AcapCharacteristics(embeddedVersion);
            }

            if (architecture.Contains("mips", StringComparison.OrdinalIgnoreCase))
            {
                return new MipsAcapCharacteristics(embeddedVersion);
            }

            if (architecture.Contains("cris", StringComparison.OrdinalIgnoreCase))
            {
                return new CrisAcapCharacteristics(embeddedVersion);
            }

            // Any architecture string containing none of the tested names falls through to the
            // unknown case.
            return new UnknownArchitectureCharacteristics();
        }
    }
}
