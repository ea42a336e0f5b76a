/*
 * Keeps stored connection details current as devices are announced on the discovery mediator's
 * Bonjour stream. The constructor subscribes to that stream, drops events while no site session is
 * logged in, and starts an asynchronous update for each remaining event; disposing ends the
 * subscription. An update touches only devices already in the connection cache. It writes the
 * discovered IPv4 address, IPv6 address and port back to the cache when any of them differ.
 * Separately, it refreshes a matching stored non-camera device when that device's address or HTTP
 * port differs.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
  using System;
  using System.Reactive.Linq;
  using System.Threading.Tasks;
  using CameraCompanion.ApplicationStartup.Services;
  using CameraCompanion.Devices.Discovery;
  using CameraCompanion.NonCameraDevices;
  using CameraCompanion.SecurityMode;
  using CameraCompanion.Sites;
  using Axis.Core;
  using Axis.Core.Logging;

  internal class ConnectionUpdater : IAutoStartedPlugin, IDisposable
  {
    private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
    private readonly IDeviceConnectionInfoCache connectionInfoCache;
    private readonly IDisposable subscription;

    public ConnectionUpdater(ISiteSession siteSession,
      INonCameraDeviceSettingService nonCameraDeviceSettingService,
      IDeviceConnectionInfoCache connectionInfoCache,
      IDiscoveryMediator discoveryMediator)
    {
      this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
      this.connectionInfoCache = connectionInfoCache;

      // The login check runs for each event, so discoveries that arrive while logged out are
      // dropped, not queued. Each update task is not awaited; it is passed to FailOnFaulted
      // instead.
      this.subscription = discoveryMediator.BonjourDeviceDiscovered
        .Where(d => siteSession.IsLoggedIn)
        .Subscribe(d => UpdateDeviceConnectionDetailsAsync(d).FailOnFaulted());
    }

    public void Dispose()
    {
      this.subscription.Dispose();
    }

    public void Start()
    {
      // Intentionally left blank. All logic is handled in the constructor.
    }

    private async Task UpdateDeviceConnectionDetailsAsync(DiscoveredDevice discoveredDevice)
    {
      var serialNumber = discoveredDevice.Identifier;
      // Devices without cached connection info are left alone; this path never adds a new entry.
      if (!this.connectionInfoCache.HasConnectionInfo(serialNumber))
      {
        return;
      }

      var existingConnection = await this.connectionInfoCache.GetAsync(serialNumber);

      var updatedConnectionInfo = existingConnection.With(discoveredDevice.Ipv4Address,
        existingConnection.SecurityModeInfo.With(discoveredDevice.Port),
        discoveredDevice.Ipv6Address, default(With<IExternalDeviceInfo>));

      if (IsAnyAddressOrPortChanged(existingConnection, updatedConnectionInfo))
      {
        Log.Debug($"Updating connection to {serialNumber}.");
        this.connectionInfoCache.AddOrUpdate(updatedConnectionInfo);
      }

      // This check does not depend on the cache write above and compares only IPv4 address and
      // HTTP port, so a change to the IPv6 address alone updates the cache but not the stored
      // non-camera device.
      if (this.nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var nonCameraDevice) &&
          IsNonCameraDeviceConnectionChanged(nonCameraDevice, discoveredDevice))
      {
        Log.Debug($"Updating non-camera device {serialNumber}.");
        var updatedNonCameraDevice = new NonCameraDevice(nonCameraDevice.Name, updatedConnectionInfo,
          nonCameraDevice.ProductType);
        this.nonCameraDeviceSettingService.AddOrUpdate(new[] { updatedNonCameraDevice });
      }
    }

    private static bool IsAnyAddressOrPortChanged(DeviceConnectionInfo existingConnection,
      DeviceConnectionInfo updatedConnectionInfo)
    {
      return existingConnection.Address != updatedConnectionInfo.Address ||
             existingConnection.Ipv6Address != updatedConnectionInfo.Ipv6Address ||
             existingConnection.Port != updatedConnectionInfo.Port;
    }

    private static bool IsNonCameraDeviceConnectionChanged(NonCameraDevice device,
      DiscoveredDevice discoveredDevice)
    {
      return device.Address != discoveredDevice.Ipv4Address || device.HttpPort != discoveredDevice.Port;
    }
  }
}
