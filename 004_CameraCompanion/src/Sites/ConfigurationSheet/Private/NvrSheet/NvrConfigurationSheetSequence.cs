/*
 * Gathers everything shown on a recorder's configuration sheet into one NvrConfigurationData.
 * GetConfigurationDataAsync first checks connectivity, and on failure it builds a reduced record
 * from cached address, model name and firmware only. Otherwise it refreshes the device caches and
 * then awaits each query in turn, reading cached values by serial number and asking the device's
 * services for the rest. Most device queries go through TryRetrieveValueAsync, which turns
 * ordinary NVR and VAPIX errors into a logged warning and a default value. A single failed query
 * therefore leaves a gap in the sheet, while loss-of-contact errors still propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.NetworkSettings;
using CameraCompanion.Devices.NetworkSettings.NetworkAddress;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Wrappers.Vapix.Addon;
using CameraCompanion.Wrappers.Vapix.Application;
using CameraCompanion.Wrappers.Vapix.Nvr.Poe;
using Addon = Axis.Vapix.Addon.Addon;
using NvrException = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrException;
using NvrNoContactException = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrNoContactException;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet
{
    internal class NvrConfigurationSheetSequence : INvrConfigurationSheetSequence
    {
        /// <summary>
        /// All collaborators are injected and only read, and the class keeps no state between
        /// calls.
        /// </summary>
        private readonly IDateTimeService _dateTimeService;
        private readonly IAddonClientWrapper _addonClientWrapper;
        private readonly INvrPoeClientWrapper _nvrPoeClientWrapper;
        private readonly ICacheRefreshService _cacheRefreshService;
        private readonly INvrStorageService _nvrStorageService;
        private readonly IConnectivityService _connectivityService;
        private readonly IDeviceConnectionInfoCache _connectionInfoCache;
        private readonly INvrBrandInfoCache _nvrBrandInfoCache;
        private readonly INvrFirmwareVersionCache _nvrFirmwareVersionCache;
        private readonly INvrNetworkSettingsService _nvrNetworkSettingsService;
        private readonly IApplicationClientWrapper _applicationClientWrapper;
        private readonly IDiskHealthService _diskHealthService;
        private readonly INvrCapabilitiesCache _nvrCapabilitiesCache;
        private readonly INvrDirectlyConnectedDevicesCache _nvrDirectlyConnectedDevicesCache;

        public NvrConfigurationSheetSequence(
            IDateTimeService dateTimeService,
            IAddonClientWrapper addonClientWrapper,
            INvrPoeClientWrapper nvrPoeClientWrapper,
            ICacheRefreshService cacheRefreshService,
            INvrStorageService nvrStorageService,
            IConnectivityService connectivityService,
            IDeviceConnectionInfoCache connectionInfoCache,
            INvrBrandInfoCache nvrBrandInfoCache,
            INvrFirmwareVersionCache nvrFirmwareVersionCache,
            INvrNetworkSettingsService nvrNetworkSettingsService,
            IApplicationClientWrapper applicationClientWrapper,
            IDiskHealthService diskHealthService,
            INvrCapabilitiesCache nvrCapabilitiesCache,
            INvrDirectlyConnectedDevicesCache nvrDirectlyConnectedDevicesCache)
        {
            _dateTimeService = dateTimeService;
            _addonClientWrapper = addonClientWrapper;
            _nvrPoeClientWrapper = nvrPoeClientWrapper;
            _cacheRefreshService = cacheRefreshService;
            _nvrStorageService = nvrStorageService;
            _connectivityService = connectivityService;
            _connectionInfoCache = connectionInfoCache;
            _nvrBrandInfoCache = nvrBrandInfoCache;
            _nvrFirmwareVersionCache = nvrFirmwareVersionCache;
            _nvrNetworkSettingsService = nvrNetworkSettingsService;
            _applicationClientWrapper = applicationClientWrapper;
            _diskHealthService = diskHealthService;
            _nvrCapabilitiesCache = nvrCapabilitiesCache;
            _nvrDirectlyConnectedDevicesCache = nvrDirectlyConnectedDevicesCache;
        }

        public async Task<NvrConfigurationData> GetConfigurationDataAsync(Device device, CancellationToken ct)
        {
            var connectivityResult = await _connectivityService.CheckConnectivityAsync(ProductType.PritaRo, device, ct);
            // Anything but Ok counts as unreachable; going on would send every request
            // below to a device that cannot answer.
            if (connectivityResult != ConnectivityResult.Ok)
            {
                Log.Warn($"Cannot fetch NVR configuration data. Device {device} disconnected");
                // The reduced record still reads address, model name and firmware from the caches,
                // which are not refreshed on this path. Every other field is empty, Unknown, null
                // or 0.
                return await CreateEmptyNvrConfigurationDataAsync(device);
            }

            // The caches are refreshed before the cache reads below. A non-fatal refresh failure
            // is only logged, and the reads go ahead anyway.
            await TryRefreshCachesAsync(device);

            // Each await finishes before the next query starts. A no-contact error, or any
            // exception not caught by the helpers, ends the whole call with no partial result.
            var nvrIpAddress = await TryGetNvrAddressAsync(device);
            var modelFullName = await TryGetModelFullNameAsync(device);
            var firmwareVersion = await TryGetFirmwareVersionAsync(device);
            var directlyConnectedDevices = await TryGetNvrDirectlyConnectedDevicesAsync(device);
            var dataRetrievalTimestamp = await GetDateAndTimeAsync(device, ct);
            var ipv6Info = await GetIpv6InfoAsync(device, ct);
            var nvrIpv4InfoConfigurationData = await TryGetIpv4ConfigurationAsync(device, ct);
            var nvrCapabilitiesInfo = await GetCapabilitiesAsync(device);
            var storageDevicesCount = await GetNumberOfDevicesAsync(device, ct);
            var installedApplications = await GetInstalledApplicationsAsync(device, ct);
            var diskHealthStatus = await TryGetDiskHealthStatusAsync(device, ct);
            var nvrPoePortStatusList = await TryGetNvrPoePortStatusAsync(device, ct);

            return new NvrConfigurationData(
                device,
                nvrIpAddress,
                modelFullName,
                firmwareVersion,
                directlyConnectedDevices,
                ipv6Info.Ipv6Status,
                ipv6Info.Ipv6Address,
                nvrIpv4InfoConfigurationData,
                dataRetrievalTimestamp,
                nvrCapabilitiesInfo,
                storageDevicesCount,
                installedApplications,
                diskHealthStatus,
                nvrPoePortStatusList);
        }

        private async Task<NvrConfigurationData> CreateEmptyNvrConfigurationDataAsync(Device device)
        {
            var nvrIpAddress = await TryGetNvrAddressAsync(device);
            var modelFullName = await TryGetModelFullNameAsync(device);
            var firmwareVersion = await TryGetFirmwareVersionAsync(device);
            return new NvrConfigurationData(
                device,
                nvrIpAddress,
                modelFullName,
                firmwareVersion,
                Enumerable.Empty<DirectlyConnectedDevice>(),
                Ipv6Status.Unknown,
                null,
                null,
                null,
                null,
                0,
                Enumerable.Empty<Axis.Vapix.Applications.CameraApplicationV2>(),
                null,
                Enumerable.Empty<Axis.Vapix.Nvr.Poe.PortStatus>());
        }

        private async Task TryRefreshCachesAsync(Device device)
        {
            try
            {
                await _cacheRefreshService.RefreshCachesAsync(device.SerialNumber, false);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                // Exceptions that IsNotFatal judges fatal still propagate. Every other failure is
                // logged, and the sequence continues.
                Log.Warn($"Failed to refresh caches for {device}. {ex}.");
            }
        }

        private Task<Ipv4Info> TryGetIpv4ConfigurationAsync(Device device, CancellationToken ct)
        {
            // An ordinary NVR or VAPIX error yields default, so the returned Ipv4Info can be null,
            // the same as in the reduced record.
            return TryRetrieveValueAsync(
                _nvrNetworkSettingsService.GetIpv4InfoAsync(device, ct), "ipv4 info");
        }

        private async Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct)
        {
            // Unlike the IPv4 query, a failure here is replaced by Unknown status and an empty
            // address. The caller can therefore read ipv6Info.Ipv6Status without a null check.
            return await TryRetrieveValueAsync(
                _nvrNetworkSettingsService.GetIpv6InfoAsync(device, ct), "ipv6 info")
                ?? new Ipv6Info(Ipv6Status.Unknown, string.Empty);
        }

        private Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device)
        {
            // This call is not wrapped in TryRetrieveValueAsync, so any exception from the cache
            // propagates to GetConfigurationDataAsync.
            return _nvrCapabilitiesCache.TryGetAsync(device.SerialNumber);
        }

        private async Task<int> GetNumberOfDevicesAsync(Device device, CancellationToken ct)
        {
            var nvrListedStorageDevices = await TryRetrieveValueAsync(
                _nvrStorageService.ListStorageDevicesAsync(device, ct), "devices");
            // -1 marks a failed listing, distinct from 0 for an empty list and from the 0 the
            // reduced record uses. For example, three listed devices give 3, and a logged NVR
            // error gives -1.
            return nvrListedStorageDevices?.Count() ?? -1;
        }

        private async Task<Axis.Web.FirmwareLegacy.FirmwareVersion> TryGetFirmwareVersionAsync(
            Device device)
        {
            // A missing cache entry is replaced by a new FirmwareVersion, so the returned value is
            // never null.
            return await _nvrFirmwareVersionCache.TryGetAsync(device.SerialNumber)
                ?? new Axis.Web.FirmwareLegacy.FirmwareVersion("");
        }

        private async Task<IEnumerable<DirectlyConnectedDevice>> TryGetNvrDirectlyConnectedDevicesAsync(
            Device device)
        {
            // No exception is caught here, so a failure of the cache propagates to
            // GetConfigurationDataAsync.
            return await _nvrDirectlyConnectedDevicesCache.GetAsync(device.SerialNumber);
        }

        private Task<DiskHealthStatus> TryGetDiskHealthStatusAsync(Device device, CancellationToken ct)
        {
            return TryRetrieveValueAsync(_diskHealthService.GetNvrDiskHealthAsync(device, ct), "disk health status");
        }

        private async Task<DateTime?> GetDateAndTimeAsync(Device device, CancellationToken ct)
        {
            // The service reports failure through TryGetResponse and not by a caught exception. A
            // response without a value gives null, and this query bypasses TryRetrieveValueAsync.
            return (await _dateTimeService.GetDateTimeAsync(device, ProductType.PritaRo, ct))
                .TryGetResponse(out var dateTime)
                ? dateTime
                : default(DateTime?);
        }

        private async Task<IEnumerable<Axis.Vapix.Applications.CameraApplicationV2>> GetInstalledApplicationsAsync(
            Device device,
            CancellationToken ct)
        {
            var addons = await TryRetrieveValueAsync(
                _addonClientWrapper.ListInstalledAddonsAsync(device, ct), "addons");
            var applications = await TryRetrieveValueAsync(
                _applicationClientWrapper.ListInstalledApplicationsV2Async(device, ct), "applications");
            // Addons are used only when at least one is listed and the application query came back
            // null or empty. For example, two addons and a failed application query give two
            // converted entries, while two addons and one application give just that application.
            if ((addons?.Any() ?? false) && !(applications?.Any() ?? false))
            {
                return addons.Select(ConvertAddonToCameraApplicationV2);
            }

            // If both queries fail or list nothing, the result is an empty sequence, never null.
            return applications ?? Enumerable.Empty<Axis.Vapix.Applications.CameraApplicationV2>();
        }

        private async Task<IEnumerable<Axis.Vapix.Nvr.Poe.PortStatus>> TryGetNvrPoePortStatusAsync(
            Device device,
            CancellationToken ct)
        {
            var portStatusList = await TryRetrieveValueAsync(
                _nvrPoeClientWrapper.GetPortStatusListAsync(device, ct), "status of PoE ports");
            // A null result from a failed query becomes an empty sequence, so the record always
            // holds one.
            return portStatusList ?? Enumerable.Empty<Axis.Vapix.Nvr.Poe.PortStatus>();
        }

        private async Task<string> TryGetNvrAddressAsync(Device device)
        {
            // A null cache entry yields an empty string in place of an address.
            return (await _connectionInfoCache.GetAsync(device))?.Address ?? string.Empty;
        }

        private async Task<string> TryGetModelFullNameAsync(Device device)
        {
            // A null brand entry yields an empty model name.
            return (await _nvrBrandInfoCache.TryGetAsync(device.SerialNumber))?.ProductFullName ?? string.Empty;
        }

        /// <summary>
        /// The caller creates the task, and awaiting it here is what surfaces its exception. The
        /// filters exclude NvrNoContactException and NoContactException, so those propagate, as
        /// does every other exception type. Caught errors log the descriptor and message and return
        /// default(T), which is null for reference types.
        /// </summary>
        private static async Task<T> TryRetrieveValueAsync<T>(Task<T> task, string valueDescriptor)
        {
            try
            {
                return await task;
            }
            catch (NvrException ex) when (!(ex is NvrNoContactException))
            {
                Log.Warn($"Failed to get {valueDescriptor} from NVR. Error: {ex.Message}");
                return default;
            }
            catch (VapixException ex) when (!(ex is NoContactException))
            {
                Log.Warn($"Failed to get {valueDescriptor} from NVR. Error: {ex.Message}");
                return default;
            }
        }

        private static Axis.Vapix.Applications.CameraApplicationV2 ConvertAddonToCameraApplicationV2(Addon addon)
        {
            // Builds an application entry from an addon. addon.Id is passed in three positions and
            // VersionName as the version. The remaining arguments are fixed strings, enum defaults
            // and a fixed timestamp.
            return new Axis.Vapix.Applications.CameraApplicationV2(
                addon.Id,
                "no configuration page",
                default(Axis.Vapix.Applications.ApplicationStatus),
                default(Axis.Vapix.Applications.ApplicationLicenseStatus),
                addon.Id,
                addon.VersionName,
                "unknown vendor",
                addon.Id,
                new DateTime(2020, 1, 1),
                "no validation result");
        }
    }
}
