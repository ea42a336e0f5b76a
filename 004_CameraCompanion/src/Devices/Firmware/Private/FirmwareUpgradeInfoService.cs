/*
 * Keeps the list of connected devices that have newer firmware on the server and publishes it to
 * subscribers. A check runs when the Get methods or Refresh are called, and automatically when
 * cameras are added or removed, when connection status changes, or when storage changes. Each
 * check runs under an async lock and reads the model and firmware version of every device whose
 * status is Ok. It then asks the cached firmware service for those models' products and keeps the
 * devices that have newer firmware. The result is pushed through a BehaviorSubject, and
 * FirmwareUpgradeCheckState records how the last check went.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;
	using System.Threading;
	using System.Threading.Tasks;
	using Axis.Core.DependencyInjection;
	using Axis.Core.Logging;
	using Axis.Core.Threading;
	using Axis.Web;
	using Axis.Web.FirmwareLegacy;
	using CameraCompanion.ApplicationStartup.Services;
	using CameraCompanion.Cameras;
	using CameraCompanion.Cameras.CollectionChanges;
	using CameraCompanion.Devices.DeviceConnection;
	using CameraCompanion.Devices.ProductInfo;
	using CameraCompanion.LogIn;
	using CameraCompanion.SignIn.SolmeBex.OAuth;
	using global::Common.Extensions;
	using CameraCompanion.Properties;

    [SingleInstance]
    internal class FirmwareUpgradeInfoService : IFirmwareUpgradeInfoService, IFirmwareUpgradesRefresher, IAutoStartedPlugin, IDisposable
    {
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ICachedFirmwareService cachedFirmwareService;
        private readonly IDeviceModelService deviceModelService;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IDeviceService deviceService;

        /// <summary>
        /// Serializes checks so that overlapping triggers run one after another and
        /// FirmwareUpgradeCheckState is written by one check at a time.
        /// </summary>
        private readonly AsyncLock asyncLock = new AsyncLock();

        /// <summary>
        /// Holds the latest published list, which new subscribers receive at once. It starts empty,
        /// so a subscriber sees zero upgrades before any check has run.
        /// </summary>
        private readonly BehaviorSubject<IReadOnlyList<FirmwareUpgradeDevice>> availableUpgradesSubject;
        private readonly IDisposable cameraChangedSubject;
        private readonly IDisposable connectionStatusChangedSubject;
        private readonly IDisposable storageChangedSubject;
        
        public FirmwareUpgradeInfoService(ITokenCredentialsService tokenCredentialsService, ICachedFirmwareService cachedFirmwareService, IDeviceModelService deviceModelService, ILogOutService logOutService, IConnectionStatusService connectionStatusService, ICameraCollectionChangeNotifier cameraCollectionChangeNotifier, IStorageChangedMediator storageChangedMediator, IDeviceService deviceService)
        {
            this.tokenCredentialsService = tokenCredentialsService;
            this.cachedFirmwareService = cachedFirmwareService;
            this.deviceModelService = deviceModelService;
            this.connectionStatusService = connectionStatusService;
            this.deviceService = deviceService;

            availableUpgradesSubject = new BehaviorSubject<IReadOnlyList<FirmwareUpgradeDevice>>(Enumerable.Empty<FirmwareUpgradeDevice>().ToReadOnlyList());

            logOutService.LoggingOut += HandleLogOut;

            // Only additions and removals count. A burst of them collapses into a single refresh
            // once 300 ms pass without a new one.
            this.cameraChangedSubject = cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(notification => notification.Action == CameraCollectionChangeAction.Added || notification.Action == CameraCollectionChangeAction.Removed)
                .Throttle(TimeSpan.FromMilliseconds(300))
                .Subscribe(_ => Refresh());

            // Throttled the same way, so a series of status changes triggers one refresh.
            connectionStatusChangedSubject = connectionStatusService.ConnectionStatusChanged
                .Throttle(TimeSpan.FromMilliseconds(300))
                .Subscribe(_ => Refresh());

            // Storage changes are not throttled: each one starts its own refresh, and the lock
            // makes those checks run one after another.
            storageChangedSubject = storageChangedMediator.StorageChangedObservable
                .Subscribe(_ => Refresh());
        }

        /// <summary>
        /// NoCheckDone after log-out, Failed when there are no credentials or the server call
        /// throws a web exception, and Successful otherwise.
        /// </summary>
        public FirmwareUpgradeCheckState FirmwareUpgradeCheckState { get; private set; }
        public IObservable<IReadOnlyList<FirmwareUpgradeDevice>> AvailableUpgradesObservable => availableUpgradesSubject;

        public void Start()
        {
            // Empty method needed in order to force the instantiation of this service
        }

        public void Dispose()
        {
            this.cameraChangedSubject.Dispose();
            this.connectionStatusChangedSubject.Dispose();
            this.storageChangedSubject.Dispose();
            this.availableUpgradesSubject.Dispose();
        }

        public Task<IReadOnlyList<FirmwareUpgradeDevice>> GetAvailableUpgradesAsync()
        {
            return GetAndNotifyDeviceUpgradeInfoAsync();
        }

        public Task<IReadOnlyList<FirmwareUpgradeDevice>> GetUpdatedAvailableUpgradesAsync() => GetAndNotifyDeviceUpgradeInfoAsync();

        public void Refresh()
        {
            // The task is not awaited, so Refresh returns before the check finishes. Its result
            // reaches callers only through AvailableUpgradesObservable.
            GetAndNotifyDeviceUpgradeInfoAsync().FailOnFaulted();
        }

        private async Task<IReadOnlyList<FirmwareUpgradeDevice>> GetAndNotifyDeviceUpgradeInfoAsync()
        {
            var availableFirmwareUpgradesList = await GetDeviceUpgradeInfoAsync();

            // Publishing happens after the lock is released. Every check's result, including an
            // empty one, replaces what subscribers last saw.
            NotifyAvailableUpgrades(availableFirmwareUpgradesList);

            return availableFirmwareUpgradesList;
        }

        private async Task<IReadOnlyList<FirmwareUpgradeDevice>> GetDeviceUpgradeInfoAsync()
        {
            using (await asyncLock.LockAsync())
            {
                Log.Info("Preparing to retrieve product list.");

                // Without credentials the server can't be asked, so the check is marked Failed and
                // returns an empty list, which the caller still publishes.
                if (!tokenCredentialsService.HasCredentials)
                {
                    FirmwareUpgradeCheckState = FirmwareUpgradeCheckState.Failed;
                    Log.Debug($"No credentials. Firmware check state {FirmwareUpgradeCheckState}");
                    return new List<FirmwareUpgradeDevice>();
                }

                // Only devices whose connection status is Ok are checked, so disconnected devices
                // never appear in the result.
                var devicesInStateOk = deviceService.GetSerialNumbers()
                    .Where(serial => connectionStatusService.GetStatus(serial) == ConnectionStatus.Ok)
                    .ToList();

                // Having no connected devices is not an error: the check counts as Successful with
                // nothing to upgrade.
                if (!devicesInStateOk.Any())
                {
                    FirmwareUpgradeCheckState = FirmwareUpgradeCheckState.Successful;
                    Log.Debug($"No devices in state OK state. Firmware check state {FirmwareUpgradeCheckState}.");
                    return new List<FirmwareUpgradeDevice>();
                }

                var models = await deviceModelService.GetModelInfoAsync(devicesInStateOk.ToReadOnlyList());

                IEnumerable<Product> products;
                // A web exception from the server call is absorbed: the check is marked Failed,
                // and the empty product list means no device is reported as upgradeable. Other
                // exception types propagate.
                try
                {
                    products = await cachedFirmwareService.GetProductsAsync(models.Select(m => m.ModelName), CancellationToken.None);
                    FirmwareUpgradeCheckState = FirmwareUpgradeCheckState.Successful;
                }
                catch (AxisWebException exception)
                {
                    Log.Warn($"Error when retrieving firmware information. {exception}.");
                    FirmwareUpgradeCheckState = FirmwareUpgradeCheckState.Failed;
                    products = Enumerable.Empty<Product>();
                }

                Log.Debug($"Firmware check state {FirmwareUpgradeCheckState}.");
                return GetFirmwareUpgradeDevices(models, products.ToReadOnlyList());
            }
        }

        /// <summary>
        /// For each model, looks up the latest firmware the products offer for that model name. The
        /// device is kept only when the helper reports that firmware as newer than the installed
        /// version. The lookup can come back null, hence the null-conditional in the log line.
        /// </summary>
        private static IReadOnlyList<FirmwareUpgradeDevice> GetFirmwareUpgradeDevices(IEnumerable<DeviceModelInfo> models, IEnumerable<Product> products)
        {
            var updateableDevices = new List<FirmwareUpgradeDevice>();

            foreach (var model in models)
            {
                var firmwareInfo = FirmwareVersionHelper.TryGetLatestFirmwareInfo(products, model.ModelName);
                if (FirmwareVersionHelper.HasNewerFirmware(model.FirmwareVersion, firmwareInfo))
                {
                    Log.Info("Firmware available {0}: {1} -> {2}.", model.Device, model.FirmwareVersion, firmwareInfo?.Version);
                    updateableDevices.Add(new FirmwareUpgradeDevice(model, firmwareInfo));
                }
            }
            
            return updateableDevices.AsReadOnly();
        }

        /// <summary>
        /// On log-out the state goes back to NoCheckDone and an empty list is published, so no
        /// upgrades from the previous session stay visible.
        /// </summary>
        private void HandleLogOut(object sender, EventArgs e)
        {
            FirmwareUpgradeCheckState = FirmwareUpgradeCheckState.NoCheckDone;
            NotifyAvailableUpgrades(new List<FirmwareUpgradeDevice>());
        }

        private void NotifyAvailableUpgrades(IEnumerable<FirmwareUpgradeDevice> availableUpgrades)
        {
            availableUpgradesSubject.OnNext(availableUpgrades.ToReadOnlyList());
        }
    }
}
