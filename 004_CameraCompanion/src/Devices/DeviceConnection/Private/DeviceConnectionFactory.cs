/*
 * Builds the connection and login details used to reach cameras and non-camera devices from stored
 * or internet-site data. Each build takes the serial number and address from its source and turns
 * the HTTP port and HTTPS configuration into security mode info through the security mode service.
 * For cameras, it also attaches external device info parsed from the camera links when parsing
 * succeeds. Camera logins use the camera parameters API and, when a tunnel is involved, also carry
 * connection info for the recorder found among stored non-camera devices. Non-camera logins use
 * the NVR firmware API.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
  using CameraCompanion.Cameras;
  using CameraCompanion.NonCameraDevices;
  using CameraCompanion.SecurityMode;
  using CameraCompanion.Sites.InternetSites;
  using CameraCompanion.Sites.InternetSites.Models;
  using Axis.Core.Contracts;
  using Axis.Core.Logging;

  internal class DeviceConnectionFactory : IDeviceConnectionFactory
  {
    private readonly ISecurityModeService securityModeService;
    private readonly IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper;
    private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;

    public DeviceConnectionFactory(ISecurityModeService securityModeService,
      IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper,
      INonCameraDeviceSettingService nonCameraDeviceSettingService)
    {
      this.securityModeService = securityModeService;
      this.externalDeviceConfigurationHelper = externalDeviceConfigurationHelper;
      this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
    }

    public LogInConnectionInfo TryCreateLoginConnectionInfo(InternetCamera camera,
      string address, uint? port)
    {
      Parameter.RequiresNotNull(camera, nameof(camera));

      // Returns null unless there is a non-blank address and a non-zero port; a null port and port
      // 0 both count as missing.
      if (!string.IsNullOrWhiteSpace(address) && port.HasValue && port.Value != 0)
      {
        var isCameraConnectedByTunnel = this.externalDeviceConfigurationHelper.TryParseExternalDeviceInfo(
          camera.CameraLinks, out IExternalDeviceInfo externalDeviceInfo);

        var securityModeInfo = this.securityModeService.CreateSecurityModeInfo(port.Value, camera.HttpsConfiguration);
        var deviceConnectionInfo = new DeviceConnectionInfo(camera.SerialNumber, address,
          securityModeInfo, externalDeviceInfo: isCameraConnectedByTunnel ? externalDeviceInfo : null);
        // Tunnel connection info is built only when parsing succeeded and the external info is a
        // TunnelInfo; other kinds of external info are kept on the device connection but get no
        // tunnel connection.
        var tunnelConnectionInfo = isCameraConnectedByTunnel && externalDeviceInfo is TunnelInfo 
          ? this.CreateTunnelConnectionInfo(externalDeviceInfo) 
          : null;

        return new LogInConnectionInfo(deviceConnectionInfo, LogInApi.CameraParametersCgi, tunnelConnectionInfo);
      }

      return null;
    }

    public LogInConnectionInfo CreateLoginConnection(StoredCamera storedCamera)
    {
      Parameter.RequiresNotNull(storedCamera, nameof(storedCamera));

      var deviceConnectionInfo = this.CreateDeviceConnection(storedCamera);
      // Uses the Tunnel reported by the built connection info rather than parsing the camera links
      // again.
      var tunnelConnectionInfo = deviceConnectionInfo.Tunnel != null 
        ? this.CreateTunnelConnectionInfo(deviceConnectionInfo.Tunnel) 
        : null;

      return new LogInConnectionInfo(deviceConnectionInfo, LogInApi.CameraParametersCgi, tunnelConnectionInfo);
    }

    public LogInConnectionInfo CreateLoginConnection(NonCameraDevice nonCameraDevice)
    {
      Parameter.RequiresNotNull(nonCameraDevice, nameof(nonCameraDevice));

      return new LogInConnectionInfo(this.CreateDeviceConnection(nonCameraDevice), LogInApi.NvrFirmwareApi);
    }


    public DeviceConnectionInfo CreateDeviceConnection(StoredCamera storedCamera)
    {
      Parameter.RequiresNotNull(storedCamera, nameof(storedCamera));

      var isCameraConnectedByTunnel = this.externalDeviceConfigurationHelper.TryParseExternalDeviceInfo(
        storedCamera.CameraLinks, out IExternalDeviceInfo externalDeviceInfo);

      var securityModeInfo = this.securityModeService.CreateSecurityModeInfo(storedCamera.Port,
        storedCamera.HttpsConfiguration);

      return new DeviceConnectionInfo(storedCamera.SerialNumber, storedCamera.Address, securityModeInfo,
        externalDeviceInfo: isCameraConnectedByTunnel ? externalDeviceInfo : null);
    }

    /// <summary>
    /// Uses the device's stored HTTP port and HTTPS configuration and passes no external device
    /// info.
    /// </summary>
    public DeviceConnectionInfo CreateDeviceConnection(NonCameraDevice nonCameraDevice)
    {
      return new DeviceConnectionInfo(nonCameraDevice.SerialNumber, nonCameraDevice.Address,
        this.securityModeService.CreateSecurityModeInfo(nonCameraDevice.HttpPort, nonCameraDevice.HttpsConfiguration));
    }

    private DeviceConnectionInfo CreateTunnelConnectionInfo(IExternalDeviceInfo externalDeviceInfo)
    {
      // The tunnel's serial number is looked up among stored non-camera devices; when one is
      // found, that recorder's own address and ports are used.
      if (this.nonCameraDeviceSettingService.TryGetDevice(externalDeviceInfo.SerialNumber, out var nvrDevice))
      {
        Log.Debug($"Successfully resolved tunnel connection for NVR: {externalDeviceInfo}.");
        return this.CreateDeviceConnection(nvrDevice);
      }

      Log.Warn($"Missing NVR tunnel connection for {externalDeviceInfo}.");
      // When no stored recorder matches, the serial number is passed as both serial number and
      // address, with HTTP port 80 and HttpsConfiguration.NotConfigured.
      return new DeviceConnectionInfo(externalDeviceInfo.SerialNumber, externalDeviceInfo.SerialNumber,
        this.securityModeService.CreateSecurityModeInfo(80, HttpsConfiguration.NotConfigured));
    }
  }
}
