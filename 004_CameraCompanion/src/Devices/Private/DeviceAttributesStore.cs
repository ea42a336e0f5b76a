/*
 * Caches each device's attribute lookup by serial number and refreshes it when a device's
 * connection comes back. GetDeviceAttributesAsync returns the stored task for a serial unless
 * there is none or it has faulted. Otherwise it starts a new lookup through one of two retrievers
 * chosen by product type. Start must be called for refreshing to happen: it subscribes to
 * connection status changes, and for each change to Ok it rebuilds the device and goes through the
 * same cached lookup. One lock guards the dictionary of tasks.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CameraCompanion.Devices.Attributes;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using Axis.Core;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Private
{
    [SingleInstance]
    internal class DeviceAttributesStore : IDeviceAttributesStore, IDisposable, ApplicationStartup.Services.IAutoStartedPlugin
    {
        /// <summary>
        /// Holds tasks rather than results, so concurrent callers for one serial share a single
        /// running lookup. Keys use the default, case-sensitive string comparison.
        /// </summary>
        private readonly Dictionary<string, Task<DeviceAttributes>> cachedItems = new Dictionary<string, Task<DeviceAttributes>>();
        private readonly object locker = new object();
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IDeviceAttributesRetriever staticDeviceInfoCacheRetriever;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrAttributeRetriever nvrAttributeRetriever;
        private readonly IProductTypeService productTypeService;
        private IDisposable connectionStatusChangedSubscription;
        private bool isDisposed;

        public DeviceAttributesStore(IConnectionStatusService connectionStatusService,
            IDeviceAttributesRetriever staticDeviceInfoCacheRetriever, IDeviceFactory deviceFactory,
            INvrAttributeRetriever nvrAttributeRetriever,
            IProductTypeService productTypeService)
        {
            this.connectionStatusService = connectionStatusService;
            this.staticDeviceInfoCacheRetriever = staticDeviceInfoCacheRetriever;
            this.deviceFactory = deviceFactory;
            this.nvrAttributeRetriever = nvrAttributeRetriever;
            this.productTypeService = productTypeService;
        }

        public void Start()
        {
            // Only transitions to Ok trigger a refresh; the subscription stays active until
            // Dispose.
            connectionStatusChangedSubscription = connectionStatusService.ConnectionStatusChanged
              .Where(notification => notification.NewStatus == ConnectionStatus.Ok)
              .Subscribe(notification => HandleConnectionStatusChangedAsync(notification.SerialNumber).FailOnFaulted());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Task<DeviceAttributes> GetDeviceAttributesAsync(Device device, ProductType productType)
        {
            lock (locker)
            {
                var serialNumber = device.SerialNumber;

                // A task that is still running or finished successfully is reused, so a reconnect
                // does not refetch attributes that already loaded. Only a missing or faulted entry
                // leads to a new request.
                if (TaskIsRunningOrCompletedWithoutErrors(serialNumber, out var result))
                {
                    return result;
                }

                // PritaRo products take their attributes from the NVR retriever; all others go
                // through the parameter-based retriever.
                if (productType == ProductType.PritaRo)
                {
                    cachedItems[device.SerialNumber] = nvrAttributeRetriever.GetAsync(device, System.Threading.CancellationToken.None);
                    return cachedItems[device.SerialNumber];
                }

                // The retriever is called inside the lock, so the new task is stored before any
                // other caller can look up this serial.
                cachedItems[serialNumber] = staticDeviceInfoCacheRetriever.GetAsync(device);
                return cachedItems[serialNumber];
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                isDisposed = true;

                if (disposing)
                {
                    connectionStatusChangedSubscription?.Dispose();
                }
            }

            connectionStatusChangedSubscription?.Dispose();
        }

        private async Task HandleConnectionStatusChangedAsync(string serialNumber)
        {
            try
            {
                // Any non-fatal failure while building the device, reading its product type or
                // fetching attributes is logged at info level and not rethrown. This keeps one
                // device's error out of the subscription.
                var device = deviceFactory.Create(serialNumber);
                var productType = await productTypeService.GetAsync(serialNumber);
                await GetDeviceAttributesAsync(device, productType);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Info($"Failed to refresh on connection status changed for {serialNumber}. {ex}");
            }
        }

        /// <summary>
        /// A faulted task is treated as absent, so the next request for that serial starts over.
        /// </summary>
        private bool TaskIsRunningOrCompletedWithoutErrors(string serialNumber, out Task<DeviceAttributes> value)
        {
            return cachedItems.TryGetValue(serialNumber, out value) && !value.IsFaulted;
        }
    }
}
