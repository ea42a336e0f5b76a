/*
 * Builds the list of APIs a VAPIX device reports, along with its firmware version and product
 * type. GetAsync first asks the API discovery client for the device's APIs and keeps only those
 * whose version string parses. It then picks a source for firmware and product type based on which
 * APIs that list contains: basic device information first, then param.cgi, then the info client.
 * The parsed API list is passed to the source selection and also stored in the returned
 * ApiDescriptions, so both work from the same snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Param;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Extensions;
namespace CameraCompanion.Devices.Api.Private
{
    using Parameters = Axis.Vapix.Parameters;
    internal class ApiDescriptionsRetriever : IApiDescriptionsRetriever
    {
        private readonly IApiDiscoveryClient apiDiscoveryClient;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IInfoClient infoClient;
        private readonly IBasicDeviceInformationClientWrapper basicDeviceInformationClientWrapper;

        public ApiDescriptionsRetriever(IApiDiscoveryClient apiDiscoveryClient,
                                        IParamClientWrapper paramClientWrapper,
                                        IInfoClient infoClient,
                                        IBasicDeviceInformationClientWrapper basicDeviceInformationClientWrapper)
        {
            this.apiDiscoveryClient = apiDiscoveryClient;
            this.paramClientWrapper = paramClientWrapper;
            this.infoClient = infoClient;
            this.basicDeviceInformationClientWrapper = basicDeviceInformationClientWrapper;
        }

        public async Task<IApiDescriptions> GetAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            // The discovery call must finish before the source is chosen, because the choice
            // depends on the API IDs it returns.
            vapixDevice.RequiresNotNull();

            var apis = await GetApisAsync(vapixDevice, ct);
            // Materialized once so the same list is both searched by GetAdditionalInfoAsync and
            // stored in the result.
            var apiList = apis.ToReadOnlyList();
            var additionalInfo = await GetAdditionalInfoAsync(vapixDevice, apiList, ct);

            return new ApiDescriptions(apiList, additionalInfo.firmware, additionalInfo.productType);
        }

        private async Task<(string firmware, ProductType productType)> GetAdditionalInfoAsync(VapixDevice vapixDevice, IReadOnlyList<Api> availableApis, CancellationToken ct)
        {
            // Basic device information is checked before param-cgi, so a device listing both uses
            // it. IDs are matched with ordinal, case-sensitive comparison.
            if (availableApis.Contains(api => api.Id.Equals("basic-device-info", StringComparison.Ordinal)))
            {
                Log.Info($"Retrieving information for {vapixDevice} using basic device information.");
                return await GetAdditionalInfoUsingBasicDeviceInfoAsync(vapixDevice, ct).ConfigureAwait(false);
            }

            if (availableApis.Contains(api => api.Id.Equals("param-cgi", StringComparison.Ordinal)))
            {
                Log.Info($"Retrieving information for {vapixDevice} using param.cgi.");
                return await GetAdditionalInfoUsingParamCgiAsync(vapixDevice, ct).ConfigureAwait(false);
            }

            // This branch runs when neither API is listed, including when the list is empty. Only
            // the firmware comes from the device here; the product type is always PritaRo.
            Log.Info($"Retrieving information for {vapixDevice} using ACR API.");
            string firmware = await infoClient.GetFirmwareVersionAsync(vapixDevice, ct);

            return (firmware, ProductType.PritaRo);
        }

        private async Task<(string firmware, ProductType productType)> GetAdditionalInfoUsingBasicDeviceInfoAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            var basicDeviceInformation = await basicDeviceInformationClientWrapper.GetAllPropertiesAsync(vapixDevice, ct).ConfigureAwait(false);
            return (firmware: basicDeviceInformation.FirmwareVersion,
                    productType: basicDeviceInformation.ProductType);
        }

        private async Task<(string firmware, ProductType productType)> GetAdditionalInfoUsingParamCgiAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            // Only the product type and firmware version parameters are requested, in a single
            // call.
            var paramCollection = await paramClientWrapper.GetParametersAsync(vapixDevice,
                                                                              new[]
                                                                              {
                                                                                  Parameters.Brand.ProdType,
                                                                                  Parameters.Properties.Firmware.Version
                                                                              },
                                                                              ct);
            string firmwareVersion = paramCollection[Parameters.Properties.Firmware.Version];
            // The raw product type text from param.cgi is turned into a ProductType by
            // ProductTypeParser.
            ProductType productType = ProductTypeParser.Parse(paramCollection[Parameters.Brand.ProdType]);

            return (firmware: firmwareVersion, productType);
        }

        private async Task<IEnumerable<Api>> GetApisAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            Log.Info($"Retrieving API descriptions for {vapixDevice}.");
            var responses = await apiDiscoveryClient.GetApiListAsync(vapixDevice, ct).ConfigureAwait(false);

            // Names of every discovered API are logged, including those dropped below for an
            // unparseable version.
            Log.Info($"Retrieved descriptions for {vapixDevice}:" + string.Join(", ", responses.Select(api => api.Name)) + ".");

            IList<Api> apis = new List<Api>();
            foreach (var apiInformation in responses)
            {
                // System.Version needs two to four numeric components, so "1.2" parses but "1" or
                // "1.2-beta" do not. A failed entry is left out of the list, so the source
                // selection in GetAdditionalInfoAsync never sees its ID.
                if (Version.TryParse(apiInformation.Version, out var apiVersion))
                {
                    apis.Add(new Api(apiInformation.Id, apiVersion));
                }
                else
                {
                    Log.Warn($"Unable to parse API version on {vapixDevice}. API: {apiInformation.Id} Version: {apiInformation.Version}.");
                }
            }

            return apis.ToReadOnlyList();
        }
    }
}
