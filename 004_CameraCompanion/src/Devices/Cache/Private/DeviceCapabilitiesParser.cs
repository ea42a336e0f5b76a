/*
 * Turns one parameter response from a device into a DeviceCapabilities value with one flag per
 * feature. RequestParameters names every parameter the caller must fetch, and ParseValue reads
 * those same names back from the returned NameValueCollection. The VMD checks parse the embedded
 * development version and pass it, with source count, multi-configuration support and product
 * type, to the injected vmd support service. The light, storage, PIR and multi-configuration flags
 * come from comparing raw values with "yes".
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Recordings.MotionDetection;

namespace CameraCompanion.Devices.Cache.Private
{
	// Binds Properties.* to the Vapix parameter names rather than the CameraCompanion.Properties namespace.
	using Properties = Axis.Vapix.Parameters.Properties;
	internal class DeviceCapabilitiesParser : IDeviceParameterParser<DeviceCapabilities>
	{
		private const int DefaultVideoSourceCount = 1;
		/// <summary>
		/// Any parameter a Parse method reads must be listed here, or it will be absent from the
		/// response and read as null.
		/// </summary>
		private static readonly IReadOnlyList<string> RequestParametersInternal = new[] {
			Properties.EmbeddedDevelopment.Version,
			Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration,
			PIRSensor.Sensitivity,
			Properties.Sensor.PIR,
			Properties.LightControl.LightControl_,
			Properties.NetworkShare.NetworkShare,
			ImageSource.NbrOfSources,
			Brand.ProdType,
			Properties.LocalStorage.LocalStorage_,
			Properties.Motion.VMDLite,
			Properties.System.Architecture,
		};
		
		/// <summary>
		/// The multi-configuration, light and storage checks use == against this, so they are
		/// case-sensitive; only the PIR check ignores case.
		/// </summary>
		private const string Yes = "yes";
		private readonly IVmdSupportService vmdSupportService;
		
		public DeviceCapabilitiesParser(IVmdSupportService vmdSupportService)
		{
			this.vmdSupportService = vmdSupportService;
		}
		
		public IReadOnlyList<string> RequestParameters => RequestParametersInternal;
		
		/// <summary>
		/// The last capability is passed as a constant false here rather than parsed.
		/// </summary>
		public DeviceCapabilities ParseValue(NameValueCollection parameterResponse) =>
			new DeviceCapabilities(ParseApplicationSupport(parameterResponse),
				ParsePirSupport(parameterResponse),
				ParseVmd3Support(parameterResponse),
				ParseVmd4Support(parameterResponse),
				ParseVmdLiteSupport(parameterResponse),
				ParseLightSupport(parameterResponse),
				ParseLocalStorageSupport(parameterResponse),
				ParseNetworkStorageSupport(parameterResponse),
				false);

		private bool ParseApplicationSupport(NameValueCollection parameters)
		{
			// Version.TryParse fails on null or on a single number such as "1" but accepts "1.2",
			// so a missing or malformed version gives false without calling the service.
			return Version.TryParse(parameters[Properties.EmbeddedDevelopment.Version], out var version) &&
			       vmdSupportService.IsVmd2Supported(version, HasMultipleSources(parameters));
		}

		private static bool ParsePirSupport(NameValueCollection parameters)
		{
			// Sensitivity counts as soon as the key is present, whatever its value; otherwise
			// Sensor.PIR must equal "yes" ignoring case.
			return parameters[PIRSensor.Sensitivity] != null || parameters[Properties.Sensor.PIR].EqualsIgnoreCase(Yes);
		}

		private bool ParseVmd3Support(NameValueCollection parameters)
		{
			return Version.TryParse(parameters[Properties.EmbeddedDevelopment.Version], out var version) &&
			       vmdSupportService.IsVmd3Supported(version, HasMultipleSources(parameters),
				       ParseMultiConfigurationSupport(parameters), parameters[Brand.ProdType]);
		}
		
		private bool ParseVmd4Support(NameValueCollection parameters)
		{
			return Version.TryParse(parameters[Properties.EmbeddedDevelopment.Version], out var version) &&
			       vmdSupportService.IsVmd4Supported(version, HasMultipleSources(parameters),
				       ParseMultiConfigurationSupport(parameters), parameters[Brand.ProdType]);
		}
		
		private bool ParseVmdLiteSupport(NameValueCollection parameters)
		{
			return vmdSupportService.IsVmdLiteSupported(parameters);
		}
		
		private static bool ParseMultiConfigurationSupport(NameValueCollection parameters)
		{
			var multiConfigurationParameter = Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration;
			return parameters[multiConfigurationParameter] == Yes;
		}
		
		private static bool ParseLightSupport(NameValueCollection parameters) => parameters[Properties.LightControl.LightControl_] == Yes;
		private static bool ParseLocalStorageSupport(NameValueCollection parameters) => parameters[Properties.LocalStorage.LocalStorage_] == Yes;
		private static bool ParseNetworkStorageSupport(NameValueCollection parameters) => parameters[Properties.NetworkShare.NetworkShare] == Yes;
		
		/// <summary>
		/// For example, "2" gives true and "1" gives false, and an unparsable value falls back to 1
		/// and gives false.
		/// </summary>
		private static bool HasMultipleSources(NameValueCollection parameters) => ParseVideoSourceCount(parameters) > 1;
		
		private static int ParseVideoSourceCount(NameValueCollection parameters)
		{
			var nbrOfSources = parameters[ImageSource.NbrOfSources];
			if (int.TryParse(nbrOfSources, out var count))
				return count;
			
			// Each VMD check can call this once per parse, so a bad value can be logged up to
			// three times for one response.
			Log.Error("Could not parse video source count: \"{0}\"", nbrOfSources);
			return DefaultVideoSourceCount;
		}
	}
}
