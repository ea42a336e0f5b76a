/*
 * Turns a device parameter response into DeviceCapabilities: application (VMD2) support, PIR
 * sensor, VMD3 support and light control. RequestParameters lists the parameter names to fetch,
 * and ParseValue reads only those keys from the NameValueCollection. A missing or unparseable
 * firmware version makes both motion-detection checks false without asking the VMD support
 * service. An unparseable source count is logged and treated as a single source.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using Axis.Vapix.Parameters.Properties;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Recordings.MotionDetection;

namespace CameraCompanion.Devices.Private
{
    internal class DeviceCapabilitiesParser : IDeviceParameterParser<DeviceCapabilities>
    {
        /// <summary>
        /// Count assumed when NbrOfSources cannot be parsed; also the threshold, since only a count
        /// above it counts as multiple sources.
        /// </summary>
        private const int DefaultVideoSourceCount = 1;
        /// <summary>
        /// Compared exactly for multi-configuration and light control, but ignoring case for the
        /// PIR sensor.
        /// </summary>
        private const string Yes = "yes";
        /// <summary>
        /// Must include every key read below; a key absent from the response reads as null from the
        /// NameValueCollection indexer and so counts as unsupported.
        /// </summary>
        private static readonly IReadOnlyList<string> RequestParametersInternal = new[]
        {
            EmbeddedDevelopment.Version,
            EmbeddedDevelopment.RuleEngine.MultiConfiguration,
            PIRSensor.Sensitivity,
            Sensor.PIR,
            LightControl.LightControl,
            ImageSource.NbrOfSources,
            Brand.ProdType
        };
        private readonly IVmdSupportService vmdSupportService;

        public DeviceCapabilitiesParser(IVmdSupportService vmdSupportService)
        {
            this.vmdSupportService = vmdSupportService;
        }

        public IReadOnlyList<string> RequestParameters => RequestParametersInternal;

        public DeviceCapabilities ParseValue(NameValueCollection parameterResponse)
        {
            return new DeviceCapabilities(
                ParseApplicationSupport(parameterResponse),
                ParsePirSupport(parameterResponse),
                ParseVmd3Support(parameterResponse),
                ParseLightSupport(parameterResponse));
        }

        private bool ParseApplicationSupport(NameValueCollection parameters)
        {
            // Version.TryParse fails on null or text such as "abc", so the && short-circuits and
            // the service is not called.
            return Version.TryParse(parameters[EmbeddedDevelopment.Version], out var version)
                && this.vmdSupportService.IsVmd2Supported(version, HasMultipleSources(parameters));
        }

        private static bool ParsePirSupport(NameValueCollection parameters)
        {
            // The presence of the Sensitivity parameter with any value is enough; otherwise
            // Sensor.PIR must be "yes" in any case, e.g. "Yes".
            return parameters[PIRSensor.Sensitivity] != null
                || parameters[Sensor.PIR].EqualsIgnoreCase(Yes);
        }

        private bool ParseVmd3Support(NameValueCollection parameters)
        {
            return Version.TryParse(parameters[EmbeddedDevelopment.Version], out var version)
                && this.vmdSupportService.IsVmd3Supported(version, HasMultipleSources(parameters), ParseMultiConfigurationSupport(parameters), parameters[Brand.ProdType]);
        }

        private static bool ParseMultiConfigurationSupport(NameValueCollection parameters)
        {
            string multiConfigurationParameterName = EmbeddedDevelopment.RuleEngine.MultiConfiguration;

            // Exact match, so "Yes" gives false here.
            return parameters[multiConfigurationParameterName] == Yes;
        }

        private static bool ParseLightSupport(NameValueCollection parameters)
        {
            return parameters[LightControl.LightControl] == Yes;
        }

        private static bool HasMultipleSources(NameValueCollection parameters)
        {
            // For example, "4" gives true; "1" or a missing value (logged, then 1) gives false.
            return ParseVideoSourceCount(parameters) > DefaultVideoSourceCount;
        }

        private static int ParseVideoSourceCount(NameValueCollection parameters)
        {
            string nbrOfSourcesValue = parameters[ImageSource.NbrOfSources];
            if (int.TryParse(nbrOfSourcesValue, out var nbrOfSources))
            {
                return nbrOfSources;
            }

            // Also logged at error level when the parameter is simply absent, since null fails
            // int.TryParse.
            Log.Error("Could not parse video source count: \"{0}\"", nbrOfSourcesValue);
            return DefaultVideoSourceCount;
        }
    }
}
