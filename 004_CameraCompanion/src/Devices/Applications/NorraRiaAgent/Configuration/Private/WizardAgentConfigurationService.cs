/*
 * Configures the NorraRia agent application on a camera in four steps: set the deployment agent's
 * proxy, register the agent, claim it for the current site, then give it the device credentials.
 * Each step feeds the next. Registration yields the deployment info that claiming needs, and
 * claiming yields the communication agent whose Id the credential step uses. Every step follows
 * the same retry loop, with up to MaxRetryAttempts calls separated by retryDelay. A step that
 * never succeeds ends the whole configuration by throwing a CameraInstallException with status
 * AgentInstallationError. The cancellation token is passed to every service call and every delay.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Common.Delay;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SetupWizard.InstallCameras;
using JetBrains.Annotations;
using static Axis.Core.Logging.Log;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private
{
    internal class WizardAgentConfigurationService : IWizardAgentConfigurationService
    {
        /// <summary>
        /// Limit applies to each step separately, so a full configuration can make up to 4 × 20
        /// service calls.
        /// </summary>
        private const int MaxRetryAttempts = 20;

        private readonly IDeploymentAgentService deploymentAgentService;
        private readonly ICommunicationAgentService communicationAgentService;
        private readonly ISiteService siteService;
        private readonly IDelayService delayService;
        /// <summary>
        /// Waited only between attempts, not after the last one. A step that keeps failing
        /// therefore waits 19 × 10 s = 190 s in total before it throws.
        /// </summary>
        private readonly TimeSpan retryDelay = TimeSpan.FromSeconds(10.0);

        public WizardAgentConfigurationService([NotNull] IDeploymentAgentService deploymentAgentService, [NotNull] ICommunicationAgentService communicationAgentService, [NotNull] ISiteService siteService, [NotNull] IDelayService delayService)
        {
            this.deploymentAgentService = deploymentAgentService;
            this.communicationAgentService = communicationAgentService;
            this.siteService = siteService;
            this.delayService = delayService;
        }

        /// <summary>
        /// The steps must run in this order because claiming needs the registration result and
        /// setting credentials needs the claimed agent. The method returns the registration info,
        /// not the claimed agent.
        /// </summary>
        public async Task<DeploymentAgentInfo> ConfigureApplicationAsync(Device device, System.Security.SecureString agentAccountPassword, CancellationToken ct)
        {
            Info($"Configuring acap NorraRia Agent on device {device}.");
            await SetProxyAsync(device, ct);
            DeploymentAgentInfo deploymentAgentInfo = await RegisterAgentAsync(device, ct);
            CommunicationAgent agent = await ClaimAgentAsync(device, deploymentAgentInfo, ct);
            await SetDeviceCredentialsOnAgentAsync(device, agentAccountPassword, agent, ct);
            Info($"Successfully configured NorraRia Agent on device {device}.");
            return deploymentAgentInfo;
        }

        private async Task SetProxyAsync(Device device, CancellationToken ct)
        {
            Info($"Setting proxy NorraRia Deployment agent on device {device}.");
            int i = 1;
            while (i <= MaxRetryAttempts)
            {
                if (await deploymentAgentService.SetProxyAsync(device, ct))
                {
                    Info($"Successfully set proxy on agent on {device}.");
                    return;
                }
                Info($"Failed to set proxy on agent on device {device}. Attempt: {i}.");
                // Skipping the wait after the final failed attempt lets the failure be thrown
                // straight away instead of 10 s later.
                if (i < MaxRetryAttempts)
                {
                    await delayService.WaitAsync(retryDelay, ct);
                }
                i++;
            }
            LogAndThrowOnFail($"Failed to set proxy on NorraRia Deployment agent on device {device}.");
        }

        private async Task<DeploymentAgentInfo> RegisterAgentAsync(Device device, CancellationToken ct)
        {
            Info($"Registering NorraRia Deployment agent on device {device}.");
            int i = 1;
            while (i <= MaxRetryAttempts)
            {
                DeploymentAgentInfo deploymentAgentInfo = await deploymentAgentService.RegisterAgentAsync(device, ct);
                // A null result counts as a failed attempt and is retried; only a non-null info
                // ends the loop.
                if (deploymentAgentInfo != null)
                {
                    Info($"Agent successfully registered on NorraRia on device {device}.");
                    return deploymentAgentInfo;
                }
                Info($"Failed to register agent on device {device}. Attempt: {i}.");
                if (i < MaxRetryAttempts)
                {
                    await delayService.WaitAsync(retryDelay, ct);
                }
                i++;
            }
            LogAndThrowOnFail($"Failed to register NorraRia Deployment agent on device {device}.");
            return null;
        }

        private async Task<CommunicationAgent> ClaimAgentAsync(Device device, DeploymentAgentInfo deploymentAgentInfo, CancellationToken ct)
        {
            Info($"Claiming NorraRia Deployment agent on device {device}.");
            int i = 1;
            while (i <= MaxRetryAttempts)
            {
                // CurrentSite is read again on each attempt, so the claim uses whatever site is
                // current at that moment.
                CommunicationAgent communicationAgent = await communicationAgentService.ClaimAgentAsync(device, deploymentAgentInfo, siteService.CurrentSite.InternetId, ct);
                if (communicationAgent != null)
                {
                    Info($"Successfully claimed agent for device {device}.");
                    return communicationAgent;
                }
                Info($"Failed to claim agent on device {device}. Attempt: {i}.");
                if (i < MaxRetryAttempts)
                {
                    await delayService.WaitAsync(retryDelay, ct);
                }
                i++;
            }
            LogAndThrowOnFail($"Failed to claim NorraRia deployment agent on device {device}.");
            return null;
        }

        private async Task SetDeviceCredentialsOnAgentAsync(Device device, System.Security.SecureString agentAccountPassword, CommunicationAgent agent, CancellationToken ct)
        {
            Info($"Setting credentials on NorraRia Deployment agent on device {device}.");
            // Built once with the fixed NorraRia user name and reused unchanged for every attempt.
            NetworkCredential credentials = new NetworkCredential(DefaultCredentials.NorraRiaUserName, agentAccountPassword);
            int i = 1;
            while (i <= MaxRetryAttempts)
            {
                // The agent is identified by the Id from the claim step and the device by its
                // serial number.
                if (await communicationAgentService.SetDeviceCredentialsOnAgentAsync(agent.Id, device.SerialNumber, credentials, ct))
                {
                    Info($"Successfully set credentials on agent for device {device}.");
                    return;
                }
                Info($"Failed to set credentials on agent for device {device}. Attempt: {i}.");
                if (i < MaxRetryAttempts)
                {
                    await delayService.WaitAsync(retryDelay, ct);
                }
                i++;
            }
            LogAndThrowOnFail($"Failed to set credentials for {device} on agent.");
        }

        /// <summary>
        /// Always throws, so callers never continue past it; the message is logged as a warning
        /// first and reused as the exception message.
        /// </summary>
        private static void LogAndThrowOnFail(string errorMessage)
        {
            Warn(errorMessage);
            throw new CameraInstallException(errorMessage, CameraInstallStatus.AgentInstallationError);
        }
    }
}
