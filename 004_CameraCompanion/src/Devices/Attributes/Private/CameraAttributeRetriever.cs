/*
 * Builds a camera's attributes from one batch parameter read and maps the response onto a serial
 * number, an architecture and capability flags. The serial number comes from the device object,
 * not from the response. A VAPIX failure is logged and then rethrown to the caller.
 */
namespace CameraCompanion.Devices.Attributes.Private
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Vapix;
    using Axis.Vapix.Parameters;
    using Properties = Axis.Vapix.Parameters.Properties;

    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.Chipset;
    using CameraCompanion.Wrappers.Vapix.Param;

    using Log = Axis.Core.Logging.Log;

    internal class CameraAttributeRetriever : ICameraAttributeRetriever
    {
        /// <summary>
        /// A flag counts as present only when its value is exactly this text. A different value, a
        /// different case or a missing parameter, which gives null from the collection, all yield
        /// false.
        /// </summary>
        private const string Yes = "yes";

        /// <summary>
        /// All parameters are requested in a single call, and CreateDeviceAttributes reads its
        /// values from that one response.
        /// </summary>
        private static readonly IReadOnlyList<string> RequestParameters = new List<string>
                                                                              {
                                                                                  Brand.ProdShortName,
                                                                                  Properties.LocalStorage.LocalStorage,
                                                                                  Properties.NetworkShare.NetworkShare,
                                                                                  Properties.System.Architecture,
                                                                                  Properties.System.HardwareID,
                                                                                  Properties.EmbeddedDevelopment.Version
                                                                              };

        private readonly IParamClientWrapper paramClientWrapper;

        public CameraAttributeRetriever(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task<DeviceAttributes> GetAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            try
            {
                var response = await this.paramClientWrapper.GetParametersAsync(device, RequestParameters, ct);
                return CreateDeviceAttributes(device.SerialNumber, response);
            }
            catch (VapixException ex)
            {
                // Only VapixException is logged here. The bare throw rethrows it with its stack
                // trace intact, and other exception types pass through without a log entry.
                Log.Info($"Failed to retrieve device info for {device}. {ex}");
                throw;
            }
        }

        private static DeviceAttributes CreateDeviceAttributes(string serialNumber, NameValueCollection parameterResponse)
        {
            // What a missing or unknown architecture value turns into is left to
            // ArchitectureParser.
            var architecture = ArchitectureParser.Parse(parameterResponse[Properties.System.Architecture]);
            var hasLocalStorage = parameterResponse[Properties.LocalStorage.LocalStorage] == Yes;
            var hasNetworkShare = parameterResponse[Properties.NetworkShare.NetworkShare] == Yes;
            // Application support is inferred from whether the version text parses as a
            // System.Version. "3.1" gives true, while "3", null or "none" give false, because
            // TryParse needs at least two numeric parts.
            var isEmbeddedApp = global::System.Version.TryParse(parameterResponse[Properties.EmbeddedDevelopment.Version], out var version);
            // Only the architecture, the storage flags and application support come from the
            // device. The other capabilities keep their default, false.
            return new DeviceAttributes(
                serialNumber,
                architecture,
                new DeviceCapabilities(
                    hasApplicationSupport: isEmbeddedApp,
                    hasLocalStorageSupport: hasLocalStorage,
                    hasNetworkStorageSupport: hasNetworkShare,
                    hasDiskApi: false));
        }
    }
}
