/*
 * Reads camera details over VAPIX in a single parameter request and turns the answer into an
 * AddCameraInfo. GetCameraInfoAsync builds the device from the address, credentials and security
 * mode. It requests the fixed parameter list plus the capabilities parser's parameters and the
 * IPv6 address parameters, with duplicates removed. It hands the name/value response to
 * ParseSuccessfulResponse. That method logs and returns null when the serial number, short product
 * name, firmware version, product type or source count is missing. Otherwise it collects a name
 * and an enabled flag per source and parses capabilities and the IPv6 address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AxisVap = Axis.Vapix;
using Axis.Core.Logging;
using Axis.Vapix.Param;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Ipv6.Private;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;
using CameraCompanion.Wrappers.Vapix.Param;


using Axis.Core.Contracts;
using VapixParameters = Axis.Vapix.Parameters;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal class ParameterService : IParameterService
    {
        /// <summary>
        /// Compared exactly with each source's Enabled value, so only this lowercase text counts as
        /// enabled.
        /// </summary>
        private const string Yes = "yes";

        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IVapixParametersParser parametersParser;
        private readonly IDeviceParameterParser<DeviceCapabilities> deviceCapabilitiesParser;
        private readonly ICameraAddressParser cameraAddressParser;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Base set of parameters; the I_All entries cover the Enabled and Name values of every
        /// image source in one request.
        /// </summary>
        private static readonly ReadOnlyCollection<string> ParameterList = new List<string>
        {
            VapixParameters.Properties.System.SerialNumber,
            VapixParameters.ImageSource.NbrOfSources,
            VapixParameters.Properties.Image.NbrOfViews,
            VapixParameters.Properties.Firmware.Version,
            VapixParameters.Brand.ProdShortName,
            VapixParameters.Properties.Image.I(0).Resolution,
            VapixParameters.ImageSource.I(0).CameraTiltOrientation,
            VapixParameters.Properties.Image.Dewarp,
            VapixParameters.Image.I_All.Enabled,
            VapixParameters.Image.I_All.Name,
            VapixParameters.Brand.ProdType,
            VapixParameters.Properties.VideoOutputControl.OutputType,
            VapixParameters.Properties.VideoOutputControl.VideoOutputControl,
            VapixParameters.Network.IPv6.IPAddress,
            VapixParameters.Properties.System.Architecture,
            VapixParameters.Properties.System.Soc
        }.AsReadOnly();

        public ParameterService(IParamClientWrapper paramClientWrapper, IVapixParametersParser parametersParser, IDeviceParameterParser<DeviceCapabilities> deviceCapabilitiesParser, ICameraAddressParser cameraAddressParser, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.parametersParser = parametersParser;
            this.deviceCapabilitiesParser = deviceCapabilitiesParser;
            this.cameraAddressParser = cameraAddressParser;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<AddCameraInfo> GetCameraInfoAsync(string address, SecurityModeInfo securityModeInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.RequiresNotNull(securityModeInfo, nameof(securityModeInfo));
            var vapixDevice = this.toVapixDeviceConverter.ToVapixDevice(address, credentials, securityModeInfo);
            // Distinct drops names requested by more than one of the three sources.
            var parameters = ParameterList.Concat(this.deviceCapabilitiesParser.RequestParameters).Concat(IpAddressDeviceClientConstants.GetIpv6AddressParameters).Distinct();
            var response = await this.paramClientWrapper.GetParametersAsync(vapixDevice, parameters, ct);

            // The response is parsed whatever its content, so the result can still be null.
            return this.ParseSuccessfulResponse(response, address, securityModeInfo, credentials);
        }

        private AddCameraInfo ParseSuccessfulResponse(NameValueCollection response, string address, SecurityModeInfo securityModeInfo, NetworkCredential credentials)
        {
            var port = securityModeInfo.Port;
            var serialNumber = response[VapixParameters.Properties.System.SerialNumber];
            // An empty response is treated the same as a blank serial number.
            if (response.Count == 0 || string.IsNullOrWhiteSpace(serialNumber))
            {
                LogMissingParameter(VapixParameters.Properties.System.SerialNumber, address, port);
                return null;
            }

            var productShortName = response[VapixParameters.Brand.ProdShortName];
            if (string.IsNullOrWhiteSpace(productShortName))
            {
                LogMissingParameter(VapixParameters.Brand.ProdShortName, address, port);
                return null;
            }

            var version = response[VapixParameters.Properties.Firmware.Version];
            if (string.IsNullOrWhiteSpace(version))
            {
                LogMissingParameter(VapixParameters.Properties.Firmware.Version, address, port);
                return null;
            }

            var prodType = response[VapixParameters.Brand.ProdType];
            if (string.IsNullOrWhiteSpace(prodType))
            {
                LogMissingParameter(VapixParameters.Brand.ProdType, address, port);
                return null;
            }

            var productType = ProductTypeParser.Parse(prodType);
            var isMultipleView = this.parametersParser.IsMultipleViewDevice(response);
            var sourceCount = this.parametersParser.GetSourceCount(response);
            // The source count is required because it sets how many names and enabled flags are
            // read below.
            if (!sourceCount.HasValue)
            {
                Log.Error("Error determining source count from device: {0}:{1}", address, port);
                return null;
            }

            var isFisheyeCamera = this.parametersParser.IsFisheyeCamera(response);
            var renames = new List<string>();
            var enableds = new List<bool>();

            // Source 0 is always treated as enabled, whatever its Enabled value. A missing Name
            // gives a null entry, since the NameValueCollection indexer returns null for absent
            // keys.
            renames.Add(response[VapixParameters.Image.I(0).Name]);
            enableds.Add(true);

            // Example: a source count of 3 reads indices 1 and 2 here, giving three names and
            // three flags in all.
            for (var i = 1; i < sourceCount; i++)
            {
                renames.Add(response[VapixParameters.Image.I(i).Name]);
                enableds.Add(response[VapixParameters.Image.I(i).Enabled] == Yes);
            }

            var deviceCapabilities = this.deviceCapabilitiesParser.ParseValue(response);
            var ipv6Address = this.cameraAddressParser.ParseIpv6Address(address, response);

            // The serial number is stored upper-cased with the invariant culture, and the
            // accessibility-redundant flag is always false from this path.
            return new AddCameraInfo(new ConnectionInfo(
                    address, securityModeInfo, ipv6Address),
                    credentials,
                    serialNumber.ToUpperInvariant(),
                    sourceCount.Value,
                    version,
                    productShortName,
                    deviceCapabilities,
                    isMultipleView,
                    isFisheyeCamera,
                    renames,
                    enableds,
                    productType,
                    isAccessibilityRedundant: false);
        }

        private static void LogMissingParameter(string parameter, string address, uint port)
        {
            Log.Error($"Could not read parameter: {parameter} from device {address}:{port}");
        }
    }
}
