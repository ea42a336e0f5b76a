/*
 * Prepares the deployment agent on a device. SetProxyAsync asks the proxy provider whether the
 * environment's base address needs a proxy and pushes one to the device only when it does;
 * RegisterAgentAsync registers the agent under a name built from the serial number. Both leave the
 * HTTP work to the deployment agent client.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using NorraRia.Internal;

using Common.Net;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private
{
    internal class DeploymentAgentService : IDeploymentAgentService
    {
        /// <summary>
        /// Placed in front of the serial number, so serial X gives the agent name Agent-X.
        /// </summary>
        private const string AgentSuffix = "Agent-";

        private readonly IDeploymentAgentClient deploymentAgentClient;
        private readonly IProxyProvider proxyProvider;
        private readonly IEnvironmentProvider environmentProvider;

        public DeploymentAgentService(IDeploymentAgentClient deploymentAgentClient, IProxyProvider proxyProvider, IEnvironmentProvider environmentProvider)
        {
            this.deploymentAgentClient = deploymentAgentClient;
            this.proxyProvider = proxyProvider;
            this.environmentProvider = environmentProvider;
        }

        public async Task<bool> SetProxyAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // new Uri requires an absolute address; a relative or malformed BaseAddress throws
            // here and is not caught.
            var requestUri = new Uri(environmentProvider.BaseAddress);
            var proxyUri = await proxyProvider.TryGetProxyUriToUseAsync(requestUri, ct);

            if (proxyUri != null)
            {
                Log.Info($"Setting NorraRia agent proxy {proxyUri.AbsoluteUri} on device {device}.");
                // The result is false when the client hit a WebException.
                return await deploymentAgentClient.SetProxyAsync(device, proxyUri.AbsoluteUri, ct);
            }

            Log.Info($"No proxy needed for NorraRia agent on device {device}.");
            // No proxy counts as success; nothing is sent, so any proxy already set on the device
            // stays as it was.
            return true;
        }

        public async Task<DeploymentAgentInfo> RegisterAgentAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info($"Registering NorraRia Deployment agent on {device}.");

            var agentInfo = await deploymentAgentClient.RegisterAgentAsync(device, AgentSuffix + device.SerialNumber, ct);

            // The client already logged the cause; this adds a device-level warning.
            if (agentInfo == null)
            {
                Log.Warn($"Failed to register NorraRia Deployment agent for device {device}.");
                return null;
            }

            return agentInfo;
        }
    }
}
