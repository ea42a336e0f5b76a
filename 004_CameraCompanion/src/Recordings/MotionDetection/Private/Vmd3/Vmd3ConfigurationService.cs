/*
 * Reads and writes the VMD3 application configuration on a device as one XML document, fetched and
 * stored through the application client wrapper, and converts between that document and
 * per-video-source Vmd3Configuration objects. Reads fetch the whole document and give it to the
 * parser once for each wanted video source index. XmlException failures from the parser surface as
 * VapixProtocolException. An update is read-modify-write: the current document is fetched again,
 * the builder rewrites only the block for one video source, and the full document is sent back. A
 * failed write is raised as an exception rather than returned.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.Wrappers.Vapix.Application;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class Vmd3ConfigurationService : IVmd3ConfigurationService
    {
        public Vmd3ConfigurationService(IApplicationClientWrapper applicationClientWrapper, IXmlBuilder xmlBuilder, IXmlParser xmlParser)
        {
            this.applicationClientWrapper = applicationClientWrapper;
            this.xmlBuilder = xmlBuilder;
            this.xmlParser = xmlParser;
        }

        /// <summary>
        /// Returns the raw configuration document as text without parsing it, so there is no
        /// XmlException to wrap here.
        /// </summary>
        public async Task<string> GetConfigurationAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "GetConfigurationAsync");

            Log.Info("Getting VMD 3 application configuration from {0}", device);

            return (await applicationClientWrapper.GetApplicationConfigurationAsync(device, ApplicationName, ct)).ToString();
        }

        public async Task<IReadOnlyList<Vmd3Configuration>> GetConfigurationForVideoSourcesAsync(Device device, int nbrOfVideoSources, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "GetConfigurationForVideoSourcesAsync");

            Log.Info("Getting VMD 3 application configuration from {0}", device);

            // Fetched once and shared by every parse below; a count of zero or less skips the loop
            // and returns an empty list.
            var configurationXml = await applicationClientWrapper.GetApplicationConfigurationAsync(device, ApplicationName, ct);

            var configurations = new List<Vmd3Configuration>();

            for (int videoSourceIndex = 0; videoSourceIndex < nbrOfVideoSources; videoSourceIndex++)
            {
                // Only the parse is wrapped: failures from the fetch above propagate unchanged,
                // and parser exceptions other than XmlException are not translated.
                try
                {
                    configurations.Add(xmlParser.ParseConfiguration(configurationXml, videoSourceIndex));
                }
                catch (XmlException e)
                {
                    throw new VapixProtocolException("Unable to parse XML", e);
                }
            }

            return configurations;
        }

        /// <summary>
        /// The ruleEngine block that is parsed is chosen from the camera and the flag; see
        /// GetVideoSourceIndex.
        /// </summary>
        public async Task<Vmd3Configuration> GetConfigurationAsync(Camera camera, bool isMultiplePortButNotMultipleViewDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, "GetConfigurationAsync");

            Log.Info("Getting VMD 3 application configuration from {0}", camera);

            var configurationXml = await applicationClientWrapper.GetApplicationConfigurationAsync(camera.Device, ApplicationName, ct);

            try
            {
                return xmlParser.ParseConfiguration(configurationXml, GetVideoSourceIndex(camera, isMultiplePortButNotMultipleViewDevice));
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException("Unable to parse XML", e);
            }
        }

        public async Task UpdateConfigurationAsync(Device device, int videoSourceIndex, Vmd3Configuration configuration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "UpdateConfigurationAsync");
            Parameter.RequiresNotNull(configuration, "UpdateConfigurationAsync");

            Log.Info("Updating VMD 3 application configuration on {0}", device);

            // The full current document is needed because the builder rewrites only the block for
            // videoSourceIndex and keeps the rest, and the whole result is written back.
            var originalConfiguration = await applicationClientWrapper.GetApplicationConfigurationAsync(device, ApplicationName, ct);

            var newConfiguration = xmlBuilder.UpdateConfiguration(originalConfiguration, configuration, videoSourceIndex);

            var result = await UpdateConfigurationAsync(device, newConfiguration, ct);

            // A rejected write becomes an exception carrying the device's error type and message,
            // joined without a separator.
            if (!result.IsSuccess)
            {
                throw new VapixProtocolException(
                    "Update error " + result.ErrorType + result.ErrorMessage, null);
            }
        }

        private static int GetVideoSourceIndex(Camera camera, bool isMultiplePortButNotMultipleViewDevice)
        {
            // When the flag is true, the camera's own VideoSourceIndex selects the block.
            // Otherwise every camera maps to DefaultVideoSourceIndex, so a camera with
            // VideoSourceIndex 2 still reads block 0 unless the flag is set.
            return isMultiplePortButNotMultipleViewDevice ? (int)camera.VideoSourceIndex : DefaultVideoSourceIndex;
        }

        /// <summary>
        /// Writes the whole document under the same application name; the caller decides how to
        /// react to the returned result.
        /// </summary>
        private async Task<Axis.Vapix.Applications.ApplicationResult> UpdateConfigurationAsync(Device device, XDocument newConfiguration, CancellationToken ct)
        {
            return await applicationClientWrapper.SetApplicationConfigurationAsync(device, ApplicationName, newConfiguration, ct);
        }

        /// <summary>
        /// Index 0 maps to the ruleEngine whose analyticSource value is "1" (see XmlHelper).
        /// </summary>
        private const int DefaultVideoSourceIndex = 0;
        private const string ApplicationName = "VMD3";

        private readonly IXmlBuilder xmlBuilder;
        private readonly IXmlParser xmlParser;
        private readonly IApplicationClientWrapper applicationClientWrapper;
    }
}
