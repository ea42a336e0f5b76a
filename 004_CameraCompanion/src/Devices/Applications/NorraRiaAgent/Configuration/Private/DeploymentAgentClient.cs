/*
 * Sends HTTP requests to the deployment agent on a device. The request builder supplies the URI
 * and payload, the web task client sends them, and Newtonsoft deserializes the response body. Only
 * WebException and JsonException are caught; they are logged and turned into null or false, while
 * any other exception, cancellation included, reaches the caller.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Net;
using Newtonsoft.Json;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private
{
    // Suppress warnings as S4457 because the method calls both async and sync code, so a "hybrid" solution is needed
    // https://sonarsource.github.io/rspec/#/rspec/S4457/csharpsquid
#pragma warning disable S4457

    internal class DeploymentAgentClient : IDeploymentAgentClient
    {
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly IDeploymentAgentRequestBuilder deploymentAgentRequestBuilder;

        public DeploymentAgentClient(IBasicAuthenticationWebTaskClient webTaskClient, IDeploymentAgentRequestBuilder deploymentAgentRequestBuilder)
        {
            this.webTaskClient = webTaskClient;
            this.deploymentAgentRequestBuilder = deploymentAgentRequestBuilder;
        }

        public async Task<string> GetProxyAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            try
            {
                // Building the request sits inside the try, but only the two caught exception
                // types are handled; other failures from the builder propagate.
                var request = await deploymentAgentRequestBuilder.GetProxyRequestAsync(device);
                var response = await webTaskClient.GetStringAsync(request.Uri, ct);
                // The body is read as a JSON string literal, so surrounding quotes are removed: a
                // body of "abc" in quotes yields abc.
                return JsonConvert.DeserializeObject<string>(response);
            }
            catch (WebException ex)
            {
                Log.Warn($"Failed to retrieve NorraRia agent proxy details from device {device}. Error {ex}");
            }
            catch (JsonException ex)
            {
                Log.Warn($"Failed to parse NorraRia agent proxy result from device {device}. Error {ex}.");
            }

            // Reached only after one of the caught exceptions.
            return null;
        }

        public async Task<bool> SetProxyAsync(Device device, string proxy, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(proxy, nameof(proxy));

            try
            {
                var request = await deploymentAgentRequestBuilder.SetProxyRequestAsync(device, proxy);
                // This post passes the device credentials, and the response body is ignored;
                // returning true means only that no WebException was thrown.
                await webTaskClient.PostStringAsync(request.Uri, request.Payload, device.Credentials, ct);
                return true;
            }
            catch (WebException ex)
            {
                Log.Warn($"Failed to set NorraRia agent proxy on device {device}. Error {ex}.");
                return false;
            }
        }

        public async Task<DeploymentAgentInfo> RegisterAgentAsync(Device device, string name, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            // NOTE: The name cannot be null or whitespace!
            Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));

            // One message serves both catch blocks below.
            var errorMessage = $"Failed to onboard NorraRia Deployment agent on device {device}.";

            try
            {
                var request = await deploymentAgentRequestBuilder.SetRegistrationRequestAsync(device, name);
                // This post is made without the device credentials argument.
                var response = await webTaskClient.PostStringAsync(request.Uri, request.Payload, ct);
                // Token and Identity are marked Required.Always, so a body missing either throws a
                // JsonSerializationException, which derives from JsonException and is caught
                // below.
                return JsonConvert.DeserializeObject<DeploymentAgentInfo>(response);
            }
            catch (WebException ex)
            {
                Log.Warn($"{errorMessage} Error {ex}.");
            }
            catch (JsonException ex)
            {
                Log.Warn($"{errorMessage} Error {ex}.");
            }

            return null;
        }
    }

#pragma warning restore S4457 // "async" methods should not be wrappers
}
