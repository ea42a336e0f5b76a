/*
 * Answers whether a device offers a given API, optionally at a minimum version. The device is
 * given either as a Device or as connection info plus credentials. Both overloads turn their input
 * into a VapixDevice, get its API descriptions from the retriever, and check the requested ID. A
 * discovery request that fails with HTTP 404 counts as "no API" and yields false rather than an
 * exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.DeviceConnection;
using Common.Extensions;

namespace CameraCompanion.Devices.Api.Private
{
    internal sealed class ApiService : IApiService
    {
        private readonly IApiDescriptionsRetriever apiDescriptionsRetriever;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public ApiService(IApiDescriptionsRetriever apiDescriptionsRetriever, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.apiDescriptionsRetriever = apiDescriptionsRetriever;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<bool> IsApiAvailableAsync(Device device, string apiId, CancellationToken ct, Version minVersion = null)
        {
            device.RequiresNotNull();
            apiId.RequiresNotNullOrWhiteSpace();

            // Converting a Device is asynchronous, while the connection-info overload converts
            // synchronously.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var response = await GetApiDescriptionsAsync(vapixDevice, ct);
            // When the response failed, TryGetResponse returns false and HasApi is never called,
            // so the result is false.
            return response.TryGetResponse(out var apis) && apis.HasApi(apiId, minVersion);
        }

        public async Task<bool> IsApiAvailableAsync(ConnectionInfo connectionInfo, System.Net.NetworkCredential credentials, string apiId, CancellationToken ct, Version minVersion = null)
        {
            connectionInfo.RequiresNotNull();
            credentials.RequiresNotNull();
            apiId.RequiresNotNullOrWhiteSpace();

            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            var response = await GetApiDescriptionsAsync(vapixDevice, ct);
            return response.TryGetResponse(out var apis) && apis.HasApi(apiId, minVersion);
        }

        private async Task<ClientResponse<IApiDescriptions>> GetApiDescriptionsAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            try
            {
                var apiDescriptions = await apiDescriptionsRetriever.GetAsync(vapixDevice, ct);
                return new ClientResponse<IApiDescriptions>(apiDescriptions);
            }
            catch (VapixException e) when (e.IsWebExceptionWithHttpStatusNotFound())
            {
                Log.Info($"API discovery not available for {vapixDevice}.");
                return ClientResponse<IApiDescriptions>.FailedResponse;
            }
        }
    }
}
