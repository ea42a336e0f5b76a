/*
 * Turns a device parameter response into DeviceInfo: model short name, multi-port and multi-view
 * flags, hardware ID and product type. RequestParameters names what must be fetched. Several of
 * those parameters are not read in this class; instead, the whole response goes to
 * IVapixParametersParser for the multi-view and multi-port checks. Only the model name is
 * required, and the hardware ID may come back null.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using Axis.Vapix.Parameters.Properties;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Private
{
    internal class DeviceInfoParser : IDeviceParameterParser<DeviceInfo>
    {
        /// <summary>
        /// Compared exactly and case-sensitively against Brand.ProdType.
        /// </summary>
        private const string NetworkVideoDoorStationProductType = "Network Video Door Station";

        private static readonly string[] RequestParametersInternal =
        {
            Firmware.Version,
            Brand.ProdShortName,
            ImageSource.I(0).CameraTiltOrientation,
            Axis.Vapix.Parameters.Image.I_All.Enabled,
            Axis.Vapix.Parameters.Properties.Image.NbrOfViews,
            ImageSource.NbrOfSources,
            Axis.Vapix.Parameters.Properties.System.HardwareID,
            Brand.ProdType,
            VideoOutputControl.OutputType,
            VideoOutputControl.VideoOutputControl
        };

        private readonly IVapixParametersParser vapixParametersParser;

        public DeviceInfoParser(IVapixParametersParser vapixParametersParser)
        {
            this.vapixParametersParser = vapixParametersParser;
        }

        public IReadOnlyList<string> RequestParameters => RequestParametersInternal;

        public DeviceInfo ParseValue(NameValueCollection parameterResponse)
        {
            var productNameParameterValue = parameterResponse[Brand.ProdShortName];
            // A missing model name throws VapixException, so no DeviceInfo is built for that
            // response.
            if (productNameParameterValue == null)
            {
                throw new VapixException("ModelName (Brand.ProdShortName) parameter is null");
            }

            var isMultipleViewDevice = this.vapixParametersParser.IsMultipleViewDevice(parameterResponse);
            var isMultiplePortDevice = this.vapixParametersParser.IsMultiplePortDevice(parameterResponse);
            string hardwareId = parameterResponse[Axis.Vapix.Parameters.Properties.System.HardwareID];
            ProductType productType = ParseProductType(parameterResponse);

            return new DeviceInfo(
                productNameParameterValue, isMultiplePortDevice, isMultipleViewDevice, hardwareId, productType);
        }

        private static ProductType ParseProductType(NameValueCollection parameterResponse)
        {
            // Any other value, including a missing one, maps to Unknown.
            return parameterResponse[Brand.ProdType] == NetworkVideoDoorStationProductType ? ProductType.DoorStation : ProductType.Unknown;
        }
    }
}
