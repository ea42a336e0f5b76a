/*
 * Reads a device's system architecture and embedded development version parameters and turns them
 * into AcapCharacteristics. Both parameter names are requested in one call through the param
 * client wrapper. Parsing then checks that both values came back and that the version is a number.
 * Every branch yields UnknownArchitectureCharacteristics, so a missing, unparsable or valid pair
 * gives the same result; only the unparsable case logs a warning.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
	using Properties = Axis.Vapix.Parameters.Properties;

	internal class AcapCharacteristicsLookup : IAcapCharacteristicsLookup
	{
		private readonly IParamClientWrapper paramClientWrapper;

		/// <summary>
		/// ParseParameterResult reads these same two names back by key, so both places must name
		/// the same parameters.
		/// </summary>
		private readonly string[] vapixParameters = new string[2]
		{
			Properties.System.Architecture,
			Properties.EmbeddedDevelopment.Version
		};

		public AcapCharacteristicsLookup (IParamClientWrapper paramClientWrapper)
		{
			this.paramClientWrapper = paramClientWrapper;
		}

		public async Task<AcapCharacteristics> GetAcapCharacteristicsAsync (Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull (device);
			return ParseParameterResult (await paramClientWrapper.GetParametersAsync (device, vapixParameters, ct, null).NoMarshalling (), device);
		}

		private static AcapCharacteristics ParseParameterResult (NameValueCollection resultParameters, Device device)
		{
			var text = resultParameters [Properties.System.Architecture];
			var value = resultParameters [Properties.EmbeddedDevelopment.Version];
			// The NameValueCollection indexer gives null for an absent key, so a device missing
			// either parameter ends here without a warning.
			if (text == null || value == null) {
				return new UnknownArchitectureCharacteristics ();
			}
			// The parsed number is discarded. With the invariant culture, "1.4" parses on any
			// locale, while "1.4.2" fails and is logged.
			if (double.TryParse (value, NumberStyles.Number, CultureInfo.InvariantCulture, out _)) {
				return ParseArchitecture ();
			}
			Log.Warn ("Failed to parse the embedded development version from {0}. ", device);
			return new UnknownArchitectureCharacteristics ();
		}

		private static AcapCharacteristics ParseArchitecture ()
		{
			return new UnknownArchitectureCharacteristics ();
		}
	}
}
