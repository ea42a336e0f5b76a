/*
 * Builds a DeviceInfo from a device parameter response. RequestParameters lists what the caller
 * must fetch. ParseValue requires a model name and throws without one. It delegates view, port and
 * source-count detection to the injected parser and derives the product type from the product-type
 * parameter.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Devices.Cache.Private
{
	// Binds Properties.* to the Vapix parameter names rather than the CameraCompanion.Properties namespace.
	using Properties = Axis.Vapix.Parameters.Properties;
	internal class DeviceInfoParser : IDeviceParameterParser<DeviceInfo>
	{
		/// <summary>
		/// The whole response, including entries not read directly in ParseValue, is handed to
		/// vapixParametersParser.
		/// </summary>
		private static readonly string[] RequestParametersInternal = { 
			Properties.Firmware.Version,
			Brand.ProdShortName,
			ImageSource.I(0).CameraTiltOrientation,
			Image.I_All.Enabled,
			Properties.Image.NbrOfViews,
			ImageSource.NbrOfSources,
			Properties.System.HardwareID,
			Brand.ProdType,
			Properties.VideoOutputControl.OutputType,
			Properties.VideoOutputControl.VideoOutputControl,
			Properties.System.Architecture,
			Properties.System.Soc
		};
		private const int DefaultNumberOfVideoSources = 1;
		
		private readonly IVapixParametersParser vapixParametersParser;

		public DeviceInfoParser(IVapixParametersParser vapixParametersParser)
		{
			this.vapixParametersParser = vapixParametersParser;
		}
		
		public IReadOnlyList<string> RequestParameters => RequestParametersInternal;
		
		public DeviceInfo ParseValue(NameValueCollection parameterResponse)
		{
			var modelName = parameterResponse[Brand.ProdShortName];
			// A missing or empty short product name aborts parsing with VapixException instead of
			// producing a partial DeviceInfo.
			if (modelName is null || modelName.IsEmpty())
				throw new VapixException("ModelName (Brand.ProdShortName) parameter is null or empty");
			
			var hasMultipleViews = vapixParametersParser.IsMultipleViewDevice(parameterResponse);
			var hasMultipleOutputs = vapixParametersParser.IsMultiplePortDevice(parameterResponse);
			var hardwareId = parameterResponse[Properties.System.HardwareID];
			var videoSourcesCount = vapixParametersParser.GetVideoSourceCount(parameterResponse);
			var productType = ParseProductType(parameterResponse);

			// A null source count from the parser becomes 1.
			return new DeviceInfo(modelName, hasMultipleOutputs, hasMultipleViews, videoSourcesCount ?? DefaultNumberOfVideoSources, hardwareId, productType);
		}

		private static ProductType ParseProductType(NameValueCollection parameterResponse)
		{
			var type = parameterResponse[Brand.ProdType];
			// Only an exact, case-sensitive match gives DoorStation; any other value, including
			// null, gives Camera.
			return type == "Network Video Door Station" ? ProductInfo.ProductType.DoorStation : ProductInfo.ProductType.Camera;
		}
	}
}
