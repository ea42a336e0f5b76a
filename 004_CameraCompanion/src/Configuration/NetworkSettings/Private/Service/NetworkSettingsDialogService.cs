/*
 * Reads and writes a device's IP configuration for the network settings dialog, running both
 * through the configuration service as device operations. Reading fetches five network parameters
 * in one call and derives the DHCP flag from the resolver setting. Missing address, mask or router
 * values are filled with fixed defaults. Applying hands ConfigureDeviceAsync three operations, in
 * this order: enable DHCP or set the static address, wait ten seconds, then rediscover the device
 * and update its stored address. The view model is read only when the first operation runs.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Parameters;
using CameraCompanion.Common.Delay;
using CameraCompanion.Configuration.NetworkSettings.Private.Dialog;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices;
using CameraCompanion.Wrappers.Vapix.AssignIpClient;
using CameraCompanion.Wrappers.Vapix.Param;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Service
{
    internal class NetworkSettingsDialogService : INetworkSettingsDialogService
    {
        /// <summary>
        /// Parameter value meaning DHCP is on. The comparison is exact, so any other text, casing
        /// or null means static addressing.
        /// </summary>
        public const string UseDhcp = "yes";
        /// <summary>
        /// Fallback used when the device returns null for the matching parameter, as are the mask
        /// and router defaults below.
        /// </summary>
        public const string DefaultIPAddress = "192.168.0.90";
        public const string DefaultSubnetMask = "255.255.255.0";
        public const string DefaultRouter = "192.168.0.1";

        private readonly IAssignIpClientWrapper assignIpClientWrapper;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IUpdateDeviceAddressService updateDeviceAddressService;
        private readonly IConfigurationService configurationService;
        private readonly IDelayService delayService;
        /// <summary>
        /// Pause after sending the new settings, before the device is looked for again.
        /// </summary>
        private readonly TimeSpan networkSettingsAppliedDelay = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Both the flat and the routing router keys are requested, but only the flat one feeds the
        /// dialog.
        /// </summary>
        private readonly List<string> ipAddressConfigurationParameters = new List<string>
        {
            Network.IPAddress,
            Network.SubnetMask,
            Network.DefaultRouter,
            Network.Routing.DefaultRouter,
            Network.Resolver.ObtainFromDHCP,
        };

        public NetworkSettingsDialogService(IAssignIpClientWrapper assignIpClientWrapper,
                                            IParamClientWrapper paramClientWrapper,
                                            IDeviceConnectionInfoCache deviceConnectionInfoCache,
                                            IUpdateDeviceAddressService updateDeviceAddressService,
                                            IConfigurationService configurationService,
                                            IDelayService delayService)
        {
            this.assignIpClientWrapper = assignIpClientWrapper;
            this.paramClientWrapper = paramClientWrapper;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.updateDeviceAddressService = updateDeviceAddressService;
            this.configurationService = configurationService;
            this.delayService = delayService;
        }

        public Task ApplyAsync(string serialNumber, INetworkSettingsDialogViewModel dialogViewModel)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNull(dialogViewModel);

            // The lambda reads UseDhcp and the address fields only when the operation runs;
            // CancellationToken.None means the device call can't be cancelled from here.
            var applyNetworkSettingsOperation = new DeviceOperation(device =>
            {
                return dialogViewModel.UseDhcp
                    ? assignIpClientWrapper.EnableDhcpAsync(device, CancellationToken.None)
                    : assignIpClientWrapper.SetStaticIpAsync(device, dialogViewModel.StaticIpAddress, dialogViewModel.SubnetMask,
                                                             dialogViewModel.DefaultRouter, CancellationToken.None);
            });
            var networkSettingsAppliedDelayOperation = new DeviceOperation(_ => delayService.WaitAsync(networkSettingsAppliedDelay));
            // Ignores the device argument and locates the device again by serial number.
            var updateDeviceAddressOperation = new DeviceOperation(device => updateDeviceAddressService.UpdateAsync(serialNumber));

            return configurationService.ConfigureDeviceAsync(serialNumber, applyNetworkSettingsOperation, networkSettingsAppliedDelayOperation, updateDeviceAddressOperation);
        }

        public async Task<NetworkSettingsDialogViewModelParameters> TryGetAssignIpDialogViewModelParametersAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // Captured by the lambda below; it stays null unless the operation body completes its
            // assignment, and callers treat null as a failed read.
            NetworkSettingsDialogViewModelParameters parameters = null;
            await configurationService.ConfigureDeviceAsync(serialNumber, new DeviceOperation(async device =>
            {
                parameters = await GetAssignIpDialogViewModelParametersAsync(device, CancellationToken.None);
            }));

            return parameters;
        }

        private async Task<NetworkSettingsDialogViewModelParameters> GetAssignIpDialogViewModelParametersAsync(
            Devices.Device device,
            CancellationToken ct)
        {
            var result = await paramClientWrapper.GetParametersAsync(device, ipAddressConfigurationParameters, ct);

            // Object.Equals on strings compares by value, so a null value gives false, meaning
            // static addressing.
            var useDhcp = Equals(result[Network.Resolver.ObtainFromDHCP], UseDhcp);

            return new NetworkSettingsDialogViewModelParameters(
                (await deviceConnectionInfoCache.GetAsync(device)).Address,
                useDhcp,
                result[Network.IPAddress] ?? DefaultIPAddress,
                result[Network.SubnetMask] ?? DefaultSubnetMask,
                result[Network.DefaultRouter] ?? DefaultRouter);
        }
    }
}
