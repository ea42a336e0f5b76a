/*
 * Produces SecurityModeInfo values, which pair an HTTP port, an HTTPS port and a security mode
 * policy. The policy comes from one of three places: the device itself, queried over HTTPS; a
 * stored HTTPS configuration; or fixed defaults when nothing is stored. For a discovered device,
 * it looks up the stored non-camera device or camera with the same serial number and uses its
 * HTTPS configuration. Without a match, it falls back to HTTPS port 443 with the HTTP-and-HTTPS
 * policy.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using CameraCompanion.Cameras;
  using CameraCompanion.Devices.Discovery;
  using CameraCompanion.NonCameraDevices;
  using CameraCompanion.SecurityMode;
  using CameraCompanion.Sites.InternetSites.Models;
  using Axis.Core.Contracts;
  
  internal class SecurityModeService : ISecurityModeService
  {
    private readonly ISecurityModeDeviceClient securityModeDeviceClient;
    private readonly ICameraListSettingService cameraListSettingService;
    private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;

    public SecurityModeService(ISecurityModeDeviceClient securityModeDeviceClient,
      ICameraListSettingService cameraListSettingService,
      INonCameraDeviceSettingService nonCameraDeviceSettingService)
    {
      this.securityModeDeviceClient = securityModeDeviceClient;
      this.cameraListSettingService = cameraListSettingService;
      this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
    }

    public async Task<SecurityModeInfo> GetSecurityModeInfoAsync(string address, uint httpPort, uint httpsPort,
      CancellationToken ct)
    {
      Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));

      // The policy is queried at the HTTPS port; the HTTP port is only copied into the result.
      var policy = await this.securityModeDeviceClient.GetSecurityModePolicyAsync(address, httpsPort, ct);
      return CreateSecurityModeInfo(httpPort, httpsPort, policy);
    }

    public SecurityModeInfo CreateSecurityModeInfo(uint httpPort, HttpsConfiguration httpsConfiguration)
    {
      var policy = httpsConfiguration.Policies;
      return new SecurityModeInfo(httpPort, httpsConfiguration.Port, policy);
    }

    public SecurityModeInfo CreateSecurityModeInfoForLogin(DiscoveredDevice discoveredDevice)
    {
      if (IsNonCameraDevice(discoveredDevice.DeviceType))
      {
        // Device types other than Camera and Unknown are looked up among stored non-camera
        // devices. The discovered port is used as the HTTP port even when a stored entry exists.
        return !this.nonCameraDeviceSettingService.TryGetDevice(
            discoveredDevice.Identifier, out var nonCameraDevice)
          ? CreateSecurityModeInfo(discoveredDevice.Port, 443)
          : this.CreateSecurityModeInfo(discoveredDevice.Port, nonCameraDevice.HttpsConfiguration);
      }

      // Unknown device types reach this lookup together with cameras; the first stored camera
      // whose serial number matches exactly is used.
      var camera = this.cameraListSettingService.Cameras.FirstOrDefault(c => c.SerialNumber == discoveredDevice.Identifier);

      return camera == null
        ? CreateSecurityModeInfo(discoveredDevice.Port, 443)
        : this.CreateSecurityModeInfo(discoveredDevice.Port, camera.HttpsConfiguration);
    }

    public SecurityModeInfo GetRemoteCameraSecurityModeInfo(uint? httpPort = null, uint? httpsPort = null)
    {
      // Remote cameras default to ports 80 and 443 with the HTTP policy.
      return new SecurityModeInfo(httpPort ?? 80, httpsPort ?? 443, SecurityModePolicies.Http);
    }

    public SecurityModeInfo GetNvrSecurityModeInfo(int httpPort)
    {
      // Stored recorders keep only their HTTP port; like unknown devices they get HTTPS port 443.
      return CreateSecurityModeInfo((uint)httpPort, 443);
    }

    private static SecurityModeInfo CreateSecurityModeInfo(uint httpPort, uint httpsPort, SecurityModePolicies? policy = null)
    {
      // A missing policy becomes HttpAndHttps, so callers that pass only ports get both protocols.
      var secPolicy = policy ?? SecurityModePolicies.HttpAndHttps;

      return new SecurityModeInfo(httpPort, httpsPort, secPolicy);
    }

    private static bool IsNonCameraDevice(DeviceType deviceType)
    {
      return deviceType != DeviceType.Camera && deviceType != DeviceType.Unknown;
    }
  }
}
