using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings
{
	/// <summary>
	/// Interface for getting and setting Ntp settings for a specific device.
	/// </summary>
	internal interface IDeviceNtpService
	{
		/// <summary>
		/// Gets the ntp settings from a device.
		/// </summary>
		/// <param name="device">The device to perform the query on.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>The ntp config from the device.</returns>
		Task<DeviceNtpConfig> GetNtpSettingsAsync(Device device, CancellationToken ct);

		/// <summary>
		/// Sets the address for a central ntp server on a device.
		/// </summary>
		/// <param name="device">The device to perform the operation on.</param>
		/// <param name="address">The ntp server address to use.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> SetNtpServerAsync(Device device, string address, CancellationToken ct);
	}
}
