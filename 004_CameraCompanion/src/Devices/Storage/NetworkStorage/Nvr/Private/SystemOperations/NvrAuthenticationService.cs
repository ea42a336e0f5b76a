/*
 * Checks NVR credentials by requesting the firmware version, either for a known device or for
 * connection info with a credential. Both overloads log and start the request, then pass its task
 * to a shared handler. The handler returns true on completion and false on
 * NvrInvalidCredentialsException.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Wrappers.Vapix.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
  internal class NvrAuthenticationService : INvrAuthenticationService
  {
    private readonly INvrInfoClientWrapper nvrInfoClientWrapper;

    public NvrAuthenticationService(
      INvrInfoClientWrapper nvrInfoClientWrapper)
    {
      this.nvrInfoClientWrapper = nvrInfoClientWrapper;
    }

    public Task<bool> IsAuthenticationValidAsync(
      Device device,
      CancellationToken ct)
    {
      Parameter.RequiresNotNull(device);
      Log.Info($"Contacting NVR {device} to determine valid credentials.");
      // The request is started here, before it is awaited; because this method is not async, an
      // exception thrown synchronously by the wrapper surfaces directly instead of inside the
      // returned task.
      var requestTask = nvrInfoClientWrapper.GetFirmwareVersionAsync(device, ct);
      return IsAuthenticationValidHandlerAsync(requestTask);
    }

    /// <summary>
    /// Only connectionInfo is checked for null; credential is passed to the wrapper as given.
    /// </summary>
    public Task<bool> IsAuthenticationValidAsync(
      ConnectionInfo connectionInfo,
      NetworkCredential credential,
      CancellationToken ct)
    {
      Parameter.RequiresNotNull(connectionInfo);
      Log.Info($"Contacting NVR {connectionInfo} to determine valid credentials.");
      var requestTask = nvrInfoClientWrapper.GetFirmwareVersionAsync(connectionInfo, credential, ct);
      return IsAuthenticationValidHandlerAsync(requestTask);
    }

    /// <summary>
    /// Only NvrInvalidCredentialsException maps to false; any other exception from the request
    /// propagates to the caller.
    /// </summary>
    private static async Task<bool> IsAuthenticationValidHandlerAsync(Task requestTask)
    {
      try
      {
        await requestTask;
        return true;
      }
      catch (NvrInvalidCredentialsException)
      {
        return false;
      }
    }
  }
}
