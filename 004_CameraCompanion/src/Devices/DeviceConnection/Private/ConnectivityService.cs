/*
 * Decides whether a device can be reached and logged into, and reports the outcome as a
 * ConnectivityResult. Devices of product type PritaRo are checked through the NVR authentication
 * client, and its exceptions are mapped to results. Other devices go through an HTTP connectivity
 * probe, which runs for a user group derived from the current user's access level. The probe is
 * discarded when the device answers with another serial number; otherwise its flags are reduced to
 * one result in a fixed priority order. After a fully successful probe of an HTTPS-only camera,
 * the camera's HTTP port is read from the device and written into the connection cache.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
  using System;
  using System.Net;
  using System.Threading;
  using System.Threading.Tasks;
  using CameraCompanion.Devices.Nvr.Authentication;
  using CameraCompanion.Devices.ProductInfo;
  using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
  using CameraCompanion.Sites.Access.User;
  using CameraCompanion.Wrappers.Vapix.Maintenance;
  using CameraCompanion.Wrappers.Vapix.Param;
  using Axis.Core.Contracts;
  using Axis.Core.Logging;
  using Axis.Vapix;
  using Axis.Vapix.Param;
  using global::Common.Extensions;

  internal class ConnectivityService : IConnectivityService
  {
    private readonly IHttpConnectivityClientWrapper httpConnectivityClientWrapper;
    private readonly ICurrentUserService currentUserService;
    private readonly INvrAuthenticationClient nvrAuthenticationClient;
    private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
    private readonly IConnectionInfoProvider connectionInfoProvider;
    private readonly IParamClientWrapper paramClientWrapper;
    private readonly IConnectionInfoConverter connectionInfoConverter;
    /// <summary>
    /// Used whenever a caller gives no timeout, and always for camera checks made through the
    /// Device overload.
    /// </summary>
    private readonly TimeSpan connectivityCheckTimeout = TimeSpan.FromSeconds(30);

    public ConnectivityService(IHttpConnectivityClientWrapper httpConnectivityClientWrapper,
      ICurrentUserService currentUserService,
      INvrAuthenticationClient nvrAuthenticationClient,
      IDeviceConnectionInfoCache deviceConnectionInfoCache,
      IConnectionInfoProvider connectionInfoProvider,
      IParamClientWrapper paramClientWrapper,
      IConnectionInfoConverter connectionInfoConverter)
    {
      this.connectionInfoConverter = connectionInfoConverter;
      this.httpConnectivityClientWrapper = httpConnectivityClientWrapper;
      this.currentUserService = currentUserService;
      this.nvrAuthenticationClient = nvrAuthenticationClient;
      this.deviceConnectionInfoCache = deviceConnectionInfoCache;
      this.connectionInfoProvider = connectionInfoProvider;
      this.paramClientWrapper = paramClientWrapper;
    }

    public Task<ConnectivityResult> CheckConnectivityAsync(ProductType productType, Device device,
      CancellationToken ct)
    {
      // Only PritaRo goes to the NVR check; every other product type is treated as a camera.
      return productType == ProductType.PritaRo
        ? this.CheckNvrConnectivityAsync(device, ct)
        : this.CheckCameraConnectivityAsync(device, ct);
    }

    public async Task<ConnectivityResult> CheckConnectivityAsync(string serialNumber, ConnectionInfo connectionInfo,
      NetworkCredential credentials, CancellationToken ct, TimeSpan? timeout = null)
    {
      // Unlike the camera path, this overload uses the given connection info as it is and never
      // refreshes the HTTP port.
      var result = await this.CheckHttpConnectivityAsync(serialNumber, connectionInfo, credentials,
        timeout ?? this.connectivityCheckTimeout, ct);
      return GetConnectivityResult(result);
    }

    /// <summary>
    /// Tries the recorder at its remote access address, as AcapConnectionService does for cameras;
    /// any answer other than no contact means the recorder is reachable remotely.
    /// </summary>
    public async Task<bool> CanConnectToNvrRemotelyAsync(Device device, CancellationToken ct)
    {
      Parameter.RequiresNotNull(device, nameof(device));

      var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(device);
      // A missing cache entry passes null external info to the converter.
      var remoteInfo = this.connectionInfoConverter.ConvertToRemote(device.SerialNumber, connectionInfo?.ExternalDeviceInfo);
      // Ok, InvalidCredentials and UntrustedCertificate all count as reachable; a
      // user-setup-required answer throws from GetConnectivityResult instead of returning.
      return await this.CheckConnectivityAsync(device.SerialNumber, remoteInfo, device.Credentials, ct) != ConnectivityResult.NoContact;
    }

    private async Task<ConnectivityResult> CheckNvrConnectivityAsync(Device device, CancellationToken ct)
    {
      Parameter.RequiresNotNull(device, nameof(device));

      // NvrInvalidCredentialsException gives InvalidCredentials. The filter on the second catch
      // lets NvrUserSetupRequiredException reach the caller. Any other NvrException becomes
      // UntrustedCertificate on an HTTPS trust failure and NoContact otherwise. Exceptions that
      // are not NvrException are not caught.
      try
      {
        await this.nvrAuthenticationClient.CheckAuthenticationAsync(device, ct);
        return ConnectivityResult.Ok;
      }
      catch (NvrInvalidCredentialsException)
      {
        return ConnectivityResult.InvalidCredentials;
      }
      catch (NvrException ex) when (!(ex is NvrUserSetupRequiredException))
      {
        return ex.IsHttpsTrustFailureException()  
          ? ConnectivityResult.UntrustedCertificate
          : ConnectivityResult.NoContact;
      }
    }

    private async Task<ConnectivityResult> CheckCameraConnectivityAsync(Device device, CancellationToken ct)
    {
      Parameter.RequiresNotNull(device, nameof(device));

      var connectionInfo = await this.connectionInfoProvider.CreateAsync(device);

      var result = await this.CheckHttpConnectivityAsync(device.SerialNumber, connectionInfo, device.Credentials,
        this.connectivityCheckTimeout, ct);

      // The port is refreshed only after a probe that is authorized, connectable and has a trusted
      // certificate, and only for HTTPS-only mode; the refresh never changes the returned result.
      if (result.IsAuthorized && result.IsConnectable && !result.IsUntrustedCertificate &&
          connectionInfo.SecurityMode == VapixSecurityMode.HttpsOnly)
      {
        await this.UpdateHttpPortAsync(device, ct);
      }

      return GetConnectivityResult(result);
    }

    private async Task UpdateHttpPortAsync(Device device, CancellationToken ct)
    {
      // Only VapixException is caught and logged as a warning, so a failed port read does not fail
      // the connectivity check; other exceptions propagate.
      try
      {
        Log.Info($"Updating HTTP port for {device}.");
        // Reads the device's BoaPort parameter; a value that does not parse as an unsigned integer
        // leaves the cache untouched.
        var parameters = await this.paramClientWrapper.GetParametersAsync(device, new[] { Axis.Vapix.Parameters.System.BoaPort }, ct);
        var httpPortFound = uint.TryParse(parameters[Axis.Vapix.Parameters.System.BoaPort], out var httpPort);

        if (httpPortFound)
        {
          // Starts from the cached entry and replaces only its security mode info with one
          // carrying the parsed port.
          var existingConnectionInfo = await this.deviceConnectionInfoCache.GetAsync(device);
          var updatedSecurityModeInfo = existingConnectionInfo.SecurityModeInfo.With(httpPort);
          var updatedConnectionInfo = existingConnectionInfo.With(securityModeInfo: updatedSecurityModeInfo);
          this.deviceConnectionInfoCache.AddOrUpdate(updatedConnectionInfo);
        }
      }
      catch (VapixException ex)
      {
        Log.Warn($"Could not update HTTP port for {device}. Error {ex}");
      }
    }

    private async Task<DeviceConnectivityResult> CheckHttpConnectivityAsync(string serialNumber,
      ConnectionInfo connectionInfo, NetworkCredential credentials, TimeSpan timeout, CancellationToken ct)
    {
      Log.Debug($"Checking connectivity of device: {serialNumber}");

      var result = await this.httpConnectivityClientWrapper.GetConnectivityAsync(connectionInfo,
        this.GetUserGroup(), credentials, timeout, ct);

      Log.Debug($"Checked connectivity of device: {serialNumber} | Result: {result}");

      // An empty or null serial number in the answer is accepted. A different one, compared
      // ignoring case, means another device answered at this address, and the all-false result
      // maps to NoContact.
      if (!string.IsNullOrEmpty(result.SerialNumber) && !result.SerialNumber.EqualsIgnoreCase(serialNumber))
      {
        Log.Warn("Unexpected device found. Expected: {0}, Found: {1}", serialNumber, result.SerialNumber);
        return new DeviceConnectivityResult(false, false, false, false);
      }

      return new DeviceConnectivityResult(result.IsConnectable, result.IsAuthorized,
        result.IsUserSetupRequired, result.IsCertificateError);
    }
    
    /// <summary>
    /// Order matters: setup-required throws before anything else, and authorization wins over the
    /// other flags. A connectable but unauthorized device is InvalidCredentials even with an
    /// untrusted certificate, so UntrustedCertificate results only when the device was not
    /// connectable. Example: connectable true, authorized false, untrusted true gives
    /// InvalidCredentials.
    /// </summary>
    private static ConnectivityResult GetConnectivityResult(DeviceConnectivityResult result)
    {
      if (result.IsUserSetupRequired)
      {
        throw new UserSetupRequiredException();
      }

      if (result.IsAuthorized)
      {
        return ConnectivityResult.Ok;
      }

      if (result.IsConnectable)
      {
        return ConnectivityResult.InvalidCredentials;
      }

      if (result.IsUntrustedCertificate)
      {
        return ConnectivityResult.UntrustedCertificate;
      }

      return ConnectivityResult.NoContact;
    }

    private UserGroup GetUserGroup()
    {
      // Administrators are probed as User, operators and viewers as Viewer, and an unknown level
      // as None; any other enum value fails through Asserter.
      switch(this.currentUserService.CurrentUserAccessLevel)
      {
        case UserAccessLevel.Administrator:
          return UserGroup.User;
        case UserAccessLevel.Operator:
        case UserAccessLevel.Viewer:
          return UserGroup.Viewer;
        case UserAccessLevel.Unknown:
          return UserGroup.None;
        default:
          throw Asserter.FailException("Invalid user access level: {0}",
            this.currentUserService.CurrentUserAccessLevel);
      }
    }
  }

  /// <summary>
  /// Immutable flags from one HTTP probe, read by GetConnectivityResult in priority order.
  /// </summary>
  internal class DeviceConnectivityResult
  {
    public DeviceConnectivityResult(bool isConnectable, bool isAuthorized, bool isUserSetupRequired,
      bool isUntrustedCertificate)
    {
      this.IsConnectable = isConnectable;
      this.IsAuthorized = isAuthorized;
      this.IsUserSetupRequired = isUserSetupRequired;
      this.IsUntrustedCertificate = isUntrustedCertificate;
    }

    public bool IsConnectable { get; }
    public bool IsAuthorized { get; }
    public bool IsUserSetupRequired { get; }
    public bool IsUntrustedCertificate { get; }
  }
}
