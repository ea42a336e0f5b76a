/*
 * Tells the parameter cache to request only the firmware version parameter and wraps the value
 * from the response in a FirmwareVersion.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using Axis.Web.FirmwareLegacy;
	using CameraCompanion.Configuration.Caching;
	using Axis.Vapix.Parameters.Properties;

	internal class FirmwareVersionParser : IDeviceParameterParser<FirmwareVersion>
	{
		private static readonly IReadOnlyList<string> RequestParametersInternal = new[] { Firmware.Version };

		public IReadOnlyList<string> RequestParameters => RequestParametersInternal;

		public FirmwareVersion ParseValue(NameValueCollection parameterResponse)
		{
			// The NameValueCollection indexer yields null when the parameter is absent, and that
			// null is passed on as is.
			return new FirmwareVersion(parameterResponse[Firmware.Version]);
		}
	}
}
