using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
	/// <summary>
	/// Service to access the device storage and set a new password on the tunnel device.
	/// </summary>
	internal interface INvrTunnelStorageService
	{
		/// <summary>
		/// Creates a tunnel device on the NVR storage and set the provided password.
		/// </summary>
		/// <param name="nvrDevice">The NVR device to use as a data source.</param>
		/// <param name="serial">The camera's serial number.</param>
		/// <param name="sitePassword">The site password to set.</param>
		/// <param name="ct">Cancellation token.</param>
		Task<bool> CreateTunnelDeviceAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct);

		/// <summary>
		/// Updates a tunnel device's IP address and port on the data source and set the provided password.
		/// </summary>
		/// <param name="nvrDevice">The NVR device to use as a data source.</param>
		/// <param name="serial">The camera's serial number.</param>
		/// <param name="sitePassword">The site password to set.</param>
		/// <param name="ct">Cancellation token.</param>
		Task<bool> UpdateTunnelDeviceAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct);

		/// <summary>
		/// Updates the password on the tunnel device on the data source in idempotent mode.
		/// </summary>
		/// <param name="nvrDevice">The NVR device to use as a data source.</param>
		/// <param name="serial">The camera's serial number.</param>
		/// <param name="sitePassword">The site password to set.</param>
		/// <param name="ct">An optional cancellation token.</param>
		Task<bool> UpdatePasswordOnTunnelDeviceAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct);
	}
}
