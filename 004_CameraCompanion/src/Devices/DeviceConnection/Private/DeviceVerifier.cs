/*
 * Checks that the device reached through a Device's connection details is the expected one. It
 * reads the device's serial number parameter through the param client and returns true only when
 * that value equals the serial number stored on the Device.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
  using System.Threading;
  using System.Threading.Tasks;
  using CameraCompanion.Wrappers.Vapix.Param;
  using Axis.Core.Contracts;
  using Axis.Vapix;

  internal class DeviceVerifier : IDeviceVerifier
  {
    private readonly IParamClientWrapper paramClientWrapper;

    public DeviceVerifier(IParamClientWrapper paramClientWrapper)
    {
      this.paramClientWrapper = paramClientWrapper;
    }

    public async Task<bool> VerifyCachedAddressAsync(Device device)
    {
      Parameter.RequiresNotNull(device, nameof(device));

      var serialNumber = await this.RetrieveSerialNumberAsync(device);

      return device.SerialNumber.Equals(serialNumber);
    }

    private async Task<string> RetrieveSerialNumberAsync(Device device)
    {
      // Uses CancellationToken.None, so the caller cannot cancel this read.
      var parameters = await this.paramClientWrapper.GetParametersAsync(device, new[] {Axis.Vapix.Parameters.Properties.System.SerialNumber}, CancellationToken.None);

      return parameters[Axis.Vapix.Parameters.Properties.System.SerialNumber];
    }
  }
}
