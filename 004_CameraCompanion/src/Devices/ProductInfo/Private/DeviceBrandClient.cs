/*
 * Fetches a device's brand and product details from its getbrand.cgi endpoint and parses the Brand
 * object of the JSON reply into DeviceBrandInfo. A Device is first resolved to an address through
 * the connection info provider. An address that makes no valid URI, an empty reply, a missing
 * Brand object or JSON that fails to parse each give an UnknownDeviceBrandInfo with empty strings.
 * Other exceptions, such as those from the request, reach the caller.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using Common.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ProductInfo.Private
{
    internal class DeviceBrandClient : IDeviceBrandClient
    {
        /// <summary>
        /// The device address fills {0}, so it becomes the host part of the URL.
        /// </summary>
        private const string BrandInformationUrl = "http://{0}/axis-cgi/prod_brand_info/getbrand.cgi";
        private const string ResponseRootPropertyName = "Brand";

        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly IConnectionInfoProvider connectionInfoProvider;

        public DeviceBrandClient(IBasicAuthenticationWebTaskClient webTaskClient, IConnectionInfoProvider connectionInfoProvider)
        {
            this.webTaskClient = webTaskClient;
            this.connectionInfoProvider = connectionInfoProvider;
        }

        /// <summary>
        /// Asynchronously gets the device brand information.
        /// </summary>
        /// <param name="address">The device address.</param>
        /// <param name="ct">The <see cref="CancellationToken"/>.</param>
        public async Task<DeviceBrandInfo> GetBrandInfoAsync(string address, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));

            // Declared outside the try block so the JSON failure log can include the raw reply.
            string response = null;
            try
            {
                // An address that cannot form a URI throws UriFormatException here, before any
                // request is sent.
                var requestUri = new System.Uri(BrandInformationUrl.FormatInvariant(address));
                response = await webTaskClient.GetStringAsync(requestUri, ct);
                return ParseResponse(response);
            }
            catch (System.UriFormatException e)
            {
                Log.Warn($"Invalid address: {address}. {e}");
                return new UnknownDeviceBrandInfo();
            }
            catch (JsonException e)
            {
                Log.Warn($"Unable to deserialize brand info: {address}, Response: {response}, Error: {e}");
                return new UnknownDeviceBrandInfo();
            }
        }

        /// <summary>
        /// Asynchronously gets the device brand information.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="ct">The <see cref="CancellationToken"/>.</param>
        public async Task<DeviceBrandInfo> GetBrandInfoAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            var connectionInfo = await connectionInfoProvider.CreateAsync(device);
            // Cancellation covers only the brand request, not the connection info lookup.
            return await GetBrandInfoAsync(connectionInfo.Address, ct);
        }

        private static DeviceBrandInfo ParseResponse(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return new UnknownDeviceBrandInfo();
            }

            // If the "Brand" object is missing, SelectToken returns null and the brand is
            // treated as unknown.
            var brandToken = JObject.Parse(response).SelectToken(ResponseRootPropertyName);
            // If the reply has no "Brand" property, the brand is reported as unknown.
            if (brandToken == null)
            {
                return new UnknownDeviceBrandInfo();
            }

            // ToObject enforces the Required.Always attributes on DeviceBrandInfo, so a Brand
            // object lacking Brand, ProdFullName, ProdShortName or ProdNbr raises a JsonException.
            // The catch above turns that into an unknown brand.
            return brandToken.ToObject<DeviceBrandInfo>();
        }
    }
}
