/*
 * Fetches a device's brand information over HTTP through the injected web client and turns the
 * JSON reply into a DeviceBrandInfo. GetBrandInfoAsync builds the request URI from the address,
 * reads the reply body as a string, and passes it to ParseResponse, which picks out the top-level
 * Brand property. A malformed address, an empty reply, a missing Brand property or JSON that fails
 * to parse all yield an UnknownDeviceBrandInfo instead of an exception.
 */
using Common.Net;
using Axis.Core.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.ProductInfo.Private
{
    internal class DeviceBrandService : IDeviceBrandService
    {
        /// <summary>
        /// The address fills the host part of the URL, so a value a URI host cannot hold makes Uri
        /// construction throw UriFormatException.
        /// </summary>
        private const string BrandInformationUrl = "http://{0}/axis-cgi/prod_brand_info/getbrand.cgi";

        private const string ResponseRootPropertyName = "Brand";

        private readonly IBasicAuthenticationWebTaskClient webTaskClient;

        public DeviceBrandService(IBasicAuthenticationWebTaskClient webTaskClient)
        {
            this.webTaskClient = webTaskClient;
        }

        public async Task<DeviceBrandInfo> GetBrandInfoAsync(string address, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));

            // Declared outside the try so that the JsonException handler can log the raw reply.
            string response = null;
            // Only address and JSON errors are caught, and any other exception propagates to the
            // caller.
            try
            {
                var uri = new Uri(BrandInformationUrl.FormatInvariant(address));
                response = await webTaskClient.GetStringAsync(uri, ct);
                return ParseResponse(response);
            }
            catch (UriFormatException ex)
            {
                Log.Warn($"Invalid address: {address}. {ex}");
                return new UnknownDeviceBrandInfo();
            }
            catch (JsonException ex)
            {
                Log.Warn($"Unable to deserialize brand info: {address}, Response: {response}, Error: {ex}");
                return new UnknownDeviceBrandInfo();
            }
        }

        private static DeviceBrandInfo ParseResponse(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return new UnknownDeviceBrandInfo();
            }

            var jsonParser = JObject.Parse(response);
            // A plain name selects the top-level property, so a reply with a Brand object yields
            // that object and a reply without one yields null.
            var brandToken = jsonParser.SelectToken(ResponseRootPropertyName);
            if (brandToken == null)
            {
                return new UnknownDeviceBrandInfo();
            }

            // Json.NET maps the Brand object's properties onto DeviceBrandInfo.
            return brandToken.ToObject<DeviceBrandInfo>();
        }
    }
}
