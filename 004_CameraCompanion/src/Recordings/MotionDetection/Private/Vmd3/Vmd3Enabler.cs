/*
 * Makes sure the VMD3 application has an enabled rule configuration for every video source of a
 * device. It first reads two device parameters in one call. Only when the rule engine reports
 * multi-configuration support does it fetch the VMD3 document, let the builder add or enable one
 * ruleEngine block per source, and write the result back. The write is skipped when the built
 * document equals the fetched one, so a device that is already set up costs no update call. A
 * failed write is reported as CameraApplicationStatus.Error rather than thrown.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using static Axis.Vapix.Parameters.Properties.EmbeddedDevelopment;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Wrappers.Vapix.Application;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Vapix.Applications;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class Vmd3Enabler : IVmd3Enabler
    {
        /// <summary>
        /// Used when the source-count parameter is missing or is not an integer.
        /// </summary>
        private const int DefaultVideoSourceCount = 1;
        private const string Yes = "yes";

        /// <summary>
        /// Both parameters are requested together; their names come from the statically imported
        /// EmbeddedDevelopment properties.
        /// </summary>
        private static readonly List<string> Parameters = new List<string>()
        {
            ImageSource.NbrOfSources,
            RuleEngine.MultiConfiguration,
        };

        private readonly IApplicationClientWrapper applicationClientWrapper;
        private readonly IXmlBuilder xmlBuilder;
        private readonly IParamClientWrapper paramClientWrapper;

        public Vmd3Enabler(IApplicationClientWrapper applicationClientWrapper, IXmlBuilder xmlBuilder, IParamClientWrapper paramClientWrapper)
        {
            this.applicationClientWrapper = applicationClientWrapper;
            this.xmlBuilder = xmlBuilder;
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task<CameraApplicationStatus> EnableVmd3OnAllSourcesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "EnableVmd3OnAllSourcesAsync");

            var deviceParameters = await paramClientWrapper.GetParametersAsync(device, Parameters, ct);

            // A device without the multi-configuration parameter, or with any value other than
            // exactly "yes", is left untouched and still reported as Ok.
            if (SupportsMultiConfiguration(deviceParameters))
            {
                int videoSourceCount = ParseVideoSourceCount(deviceParameters);

                Log.Info("Enabling VMD 3 on all {0} video sources", videoSourceCount);

                XDocument originalConfiguration = await applicationClientWrapper.GetApplicationConfigurationAsync(device, "VMD3", ct);

                // The builder edits originalConfiguration in place and returns that same document,
                // so this copy is the only unchanged snapshot to compare against.
                var configuration = new XDocument(originalConfiguration); //deep copy

                var newConfiguration = xmlBuilder.EnableConfigurationsForAllSources(originalConfiguration, videoSourceCount);

                // Structural comparison: the documents are equal when every source already had an
                // enabled block, e.g. two enabled blocks with a count of 2, and then no write is
                // sent.
                if (!XNode.DeepEquals(configuration, newConfiguration))
                {
                    ApplicationResult result = await UpdateConfigurationAsync(device, newConfiguration, ct);

                    if (!result.IsSuccess)
                    {
                        return CameraApplicationStatus.Error;  
                    }
                }
            }

            return CameraApplicationStatus.Ok;
        }

        private static bool SupportsMultiConfiguration(System.Collections.Specialized.NameValueCollection parameters)
        {
            string key = RuleEngine.MultiConfiguration;
            return parameters[key] == Yes;
        }

        private static int ParseVideoSourceCount(System.Collections.Specialized.NameValueCollection parameters)
        {
            int value;
            // A missing value also makes TryParse fail, so null and "abc" both give 1, while "4"
            // gives 4.
            return !int.TryParse(parameters[ImageSource.NbrOfSources], out value) ? DefaultVideoSourceCount : value;
        }

        private Task<ApplicationResult> UpdateConfigurationAsync(Device device, XDocument newConfiguration, CancellationToken ct)
        {
            return applicationClientWrapper.SetApplicationConfigurationAsync(device, "VMD3", newConfiguration, ct);
        }
    }
}
