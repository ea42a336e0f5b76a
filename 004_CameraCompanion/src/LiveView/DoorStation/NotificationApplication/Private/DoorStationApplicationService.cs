/*
 * Installs and configures the door-station notifier application on a camera and links that camera
 * to a notifications service. ConfigureApplicationAsync gathers a salt, an optional proxy and the
 * notification host in parallel. It posts them as JSON to the application's configuration endpoint
 * on the device and parses the reply into a secret, a key hash and event names. It then registers
 * the device as a notification sender and subscribes to its events with the signed-in token
 * credentials. The base class receives the application name, bundled version, package file name
 * and a padded start step from the overrides here.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Applications;
using Axis.Web.Cryptography;
using Axis.Web.Notifications;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.Wrappers.Vapix.Application;
using Common.FileSystem;
using Common.Net;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal class DoorStationApplicationService : CameraApplicationServiceBase, IDoorStationApplicationService
    {
        private const string ContentTypeJson = "application/json";
        private const string ConfigurationUrl = "{0}://{1}:{2}/local/drstn_notifier/drstn_notifier.cgi";
        /// <summary>
        /// Only passed to the proxy lookup, to ask which proxy, if any, applies to outbound HTTPS
        /// traffic.
        /// </summary>
        private static readonly Uri DestinationUri = new Uri("https://www.camera-maker.example");

        private readonly ISaltService saltService;
        private readonly IProxyProvider proxyProvider;
        private readonly INotificationsService notificationsService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IDelayService delayService;
        private readonly INotificationAcapInfoBuilder acapInfoBuilder;
        /// <summary>
        /// Pauses wrapped around the base start step: 15 seconds before it and 3 seconds after it.
        /// </summary>
        private readonly TimeSpan delayBeforeStartingApplication = TimeSpan.FromSeconds(15);
        private readonly TimeSpan delayAfterStartingApplication = TimeSpan.FromSeconds(3);

        public DoorStationApplicationService(
            IApplicationClientWrapper applicationClientWrapper,
            IAssemblyResourceLoader assemblyResourceLoader,
            ISaltService saltService,
            IProxyProvider proxyProvider,
            INotificationsService notificationsService,
            ITokenCredentialsService tokenCredentialsService,
            IBasicAuthenticationWebTaskClient webTaskClient,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IAcapCharacteristicsLookup acapCharacteristicLookup,
            IDelayService delayService,
            INotificationAcapInfoBuilder acapInfoBuilder)
            : base(applicationClientWrapper, assemblyResourceLoader, acapCharacteristicLookup, delayService)
        {
            this.saltService = saltService;
            this.proxyProvider = proxyProvider;
            this.notificationsService = notificationsService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.webTaskClient = webTaskClient;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            // The same delay service is also handed to the base class. It is kept here for the
            // start override.
            this.delayService = delayService;
            this.acapInfoBuilder = acapInfoBuilder;
        }

        protected override string ApplicationName => "drstn_notifier";

        protected override Version BundledApplicationVersion => new Version(1, 1, 1);

        /// <summary>
        /// The steps must run in this order, because registration and subscription both need the
        /// secret, key hash and event names from the device's configuration reply. Any non-fatal
        /// failure is rethrown as a DoorStationApplicationException, which the installation plugin
        /// catches.
        /// </summary>
        public async Task ConfigureApplicationAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                ConfigurationParameters parameters = await GetConfigurationParametersAsync(ct);
                var configurationResult = await ConfigureAsync(device, parameters, ct);
                await RegisterAsNotificationsSenderAsync(device, configurationResult, ct);
                await SetUpEventSubscriptionAsync(device, configurationResult, ct);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                throw new DoorStationApplicationException("Unable to configure door station application", ex);
            }
        }

        protected override async Task<string> GetFileNameAsync(Device device)
        {
            // The override has no token parameter, so the build cannot be cancelled.
            var acapInfo = await acapInfoBuilder.BuildAsync(device, CancellationToken.None);
            return acapInfo.FileName;
        }

        protected override async Task<CameraApplicationStatus> StartApplicationAsync(Device device, CancellationToken ct)
        {
            // Both waits honour ct. A cancellation during the first wait means the base start step
            // never runs.
            await delayService.WaitAsync(delayBeforeStartingApplication, ct);
            var status = await base.StartApplicationAsync(device, ct);
            await delayService.WaitAsync(delayAfterStartingApplication, ct);
            return status;
        }

        private async Task<ConfigurationParameters> GetConfigurationParametersAsync(CancellationToken ct)
        {
            Log.Info("Creating ACAP configuration parameters");

            // All three lookups are started before any is awaited, so they run concurrently. If
            // any of them faults, WhenAll throws and no parameters are built.
            Task<Salt> getSaltTask = saltService.GetSaltAsync(ct);
            Task<Uri> getProxyTask = proxyProvider.TryGetProxyUriToUseAsync(DestinationUri, ct);
            Task<string> getServerAddressTask = notificationsService.GetNotificationsHostAsync(ct);

            await Task.WhenAll(getSaltTask, getProxyTask, getServerAddressTask);
            // The tasks have already completed at this point, so these awaits only unwrap the
            // results. The proxy may be null, in which case the request carries no proxy section.
            Salt salt = await getSaltTask;
            Uri proxy = await getProxyTask;
            string notificationServiceHost = await getServerAddressTask;
            return new ConfigurationParameters(salt, proxy, notificationServiceHost);
        }

        private async Task<ConfigurationResult> ConfigureAsync(Device device, ConfigurationParameters parameters, CancellationToken ct)
        {
            Log.Info($"Configuring notifications ACAP on {device}.");

            DeviceConnectionInfo connectionInfo = await deviceConnectionInfoCache.GetAsync(device);
            // Formatted with invariant culture so the port number is written without
            // locale-specific separators.
            Uri configurationUrl = new Uri(ConfigurationUrl.FormatInvariant(connectionInfo.Protocol, connectionInfo.Address, connectionInfo.Port));
            string json = JsonRequests.CreateConfigurationRequest(parameters.Salt, parameters.Proxy, parameters.NotificationServiceHost);
            // Sent through the basic-authentication client using the device's own credentials.
            string response = await webTaskClient.PostStringAsync(configurationUrl, json, device.Credentials, ContentTypeJson, ct);
            var configurationResult = ConfigurationResponseParser.Parse(device, response);
            return configurationResult;
        }

        private Task RegisterAsNotificationsSenderAsync(Device device, ConfigurationResult configurationResult, CancellationToken ct)
        {
            Log.Info($"Registering {device} as notifications sender.");

            // The device is identified to the service by its serial number, together with the
            // secret and key hash the device returned.
            NotifyingDevice notifyingDevice = new NotifyingDevice(device.SerialNumber, configurationResult.Secret, configurationResult.NskeyHash);
            return notificationsService.RegisterNotifyingDeviceAsync(
                notifyingDevice,
                configurationResult.EventNames,
                tokenCredentialsService.GetCredentials(),
                ct);
        }

        private Task SetUpEventSubscriptionAsync(Device device, ConfigurationResult configurationResult, CancellationToken ct)
        {
            Log.Info($"Setting up event subscriptions for {device}.");

            // Credentials are read at call time rather than cached, so the current sign-in is
            // used.
            var tokenCredentials = tokenCredentialsService.GetCredentials();
            return notificationsService.SubscribeToDeviceEventsAsync(device.SerialNumber, configurationResult.EventNames, tokenCredentials, ct);
        }
    }
}
