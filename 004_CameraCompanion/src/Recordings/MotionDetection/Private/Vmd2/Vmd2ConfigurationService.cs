/*
 * Reads and writes the configuration of the camera application named VideoMotionDetection through
 * the application client wrapper. Reading fetches the configuration XML and parses it into a
 * Vmd2Configuration, turning XML parse errors into VapixProtocolException. Writing first fetches
 * the current configuration as a template. The XML builder then replaces its areas and detection
 * rule parameters, and the result is sent back; a failed result becomes a VapixProtocolException.
 * Exceptions thrown by the wrapper itself are not caught here.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Applications;
    using CameraCompanion.Devices;
    using CameraCompanion.Recordings.MotionDetection.Vmd2;
    using CameraCompanion.Wrappers.Vapix.Application;

    /// <inheritdoc cref="IVmd2ConfigurationService" />
    internal class Vmd2ConfigurationService : IVmd2ConfigurationService
    {
        private const string ApplicationName = "VideoMotionDetection";

        private readonly IApplicationClientWrapper applicationClientWrapper;
        private readonly IXmlBuilder xmlBuilder;
        private readonly IXmlParser xmlParser;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Vmd2ConfigurationService" /> class.
        /// </summary>
        /// <param name="xmlBuilder">The instance of <see cref="IXmlBuilder" />.</param>
        /// <param name="xmlParser">The instance of <see cref="IXmlParser" />.</param>
        /// <param name="applicationClientWrapper">The <see cref="IApplicationClientWrapper" />.</param>
        public Vmd2ConfigurationService(
            IXmlBuilder xmlBuilder,
            IXmlParser xmlParser,
            IApplicationClientWrapper applicationClientWrapper)
        {
            this.xmlBuilder = xmlBuilder;
            this.xmlParser = xmlParser;
            this.applicationClientWrapper = applicationClientWrapper;
        }

        /// <inheritdoc />
        public async Task<Vmd2Configuration> GetConfigurationAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Getting VMD 2 application configuration from {0}", device);

            var configurationXml = await this.applicationClientWrapper.GetApplicationConfigurationAsync(
                device,
                ApplicationName,
                ct);

            // Only parsing is wrapped. An XmlException from the parser, including one for a bad
            // point coordinate, reaches callers as a VapixProtocolException with the original as
            // its inner exception.
            try
            {
                return this.xmlParser.ParseConfiguration(configurationXml);
            }
            catch (XmlException exception)
            {
                throw new VapixProtocolException("Unable to parse XML", exception);
            }
        }

        /// <inheritdoc />
        public async Task UpdateConfigurationAsync(Device device, Vmd2Configuration configuration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(configuration);

            Log.Info("Updating VMD 2 application configuration on {0}", device);

            // The device's current XML serves as the template, so every part the builder does not
            // remove or add is sent back as the device returned it.
            var template = await this.applicationClientWrapper.GetApplicationConfigurationAsync(device, ApplicationName, ct);

            var configurationXml = this.xmlBuilder.UpdateConfiguration(template, configuration);
            var result = await this.UpdateConfigurationAsync(device, configurationXml, ct);
            if (!result.IsSuccess)
            {
                // The error type and message are joined with no separator between them.
                throw new VapixProtocolException($"Update error {result.ErrorType}{result.ErrorMessage}", null);
            }
        }

        /// <summary>
        ///     Updates the VMD 2 application configuration for the given device.
        /// </summary>
        /// <param name="device">The device to update.</param>
        /// <param name="newConfiguration">The new configuration.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>The result of the operation.</returns>
        private async Task<ApplicationResult> UpdateConfigurationAsync(Device device, XDocument newConfiguration, CancellationToken ct)
        {
            // This overload is chosen by its XDocument parameter. It returns the wrapper's result
            // without checking it, leaving the success check to the public method.
            return await this.applicationClientWrapper.SetApplicationConfigurationAsync(device, ApplicationName, newConfiguration, ct);
        }
    }
}
