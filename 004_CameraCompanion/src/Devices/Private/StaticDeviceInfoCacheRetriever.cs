/*
 * Reads a device's attributes through parameter requests. It fetches the parameters the capability
 * parser asks for using viewer-level access, and the parser turns them into a value. It also
 * parses the chipset architecture from the system architecture parameter and wraps both with the
 * device's serial number.
 */
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using Axis.Vapix.Param;

namespace CameraCompanion.Devices.Private
{
    using Properties = Axis.Vapix.Parameters.Properties;

    internal class StaticDeviceInfoCacheRetriever : IDeviceAttributesRetriever
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IDeviceParameterParser<DeviceCapabilities> deviceParameterParser;

        public StaticDeviceInfoCacheRetriever(IParamClientWrapper paramClientWrapper,
            IDeviceParameterParser<DeviceCapabilities> deviceParameterParser)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.deviceParameterParser = deviceParameterParser;
        }

        public async Task<DeviceAttributes> GetAsync(Device device)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                var parameters = await paramClientWrapper
                    .GetParametersAsync(device, UserGroup.Viewer, deviceParameterParser.RequestParameters, System.Threading.CancellationToken.None);
                var value = deviceParameterParser.ParseValue(parameters);
                var architecture = Chipset.ArchitectureParser.Parse(parameters[Properties.System.Architecture]);

                return new DeviceAttributes(device.SerialNumber, architecture, value);
            }
            catch (VapixException ex)
            {
                Log.Info($"Failed to retrieve device info for {device}. {ex}");
                throw;
            }
        }
    }
}
