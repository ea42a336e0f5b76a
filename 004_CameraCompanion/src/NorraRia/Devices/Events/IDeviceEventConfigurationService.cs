using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.NorraRia.Devices.Events
{
	/// <summary>
	/// Service for configuring events on a device connected to NorraRia.
	/// </summary>
	public interface IDeviceEventConfigurationService
	{
		/// <summary>
		/// Add event topics relevant for Vmd to the specified device.
		/// </summary>
		/// <param name="deviceId">Id of the device to configure events on.</param>
		/// <param name="videoSourceCount">The number of video sources.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> AddVmdEventTopicsAsync(string deviceId, int videoSourceCount, CancellationToken ct);

		/// <summary>
		/// Add event topics relevant for Door stations to the specified device.
		/// </summary>
		/// <param name="deviceId">Id of the device to configure events on.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> AddDoorStationEventTopicAsync(string deviceId, CancellationToken ct);

		/// <summary>
		/// Remove all event topics relevant for NorraRia from the specified device.
		/// </summary>
		/// <param name="deviceId">Id of the device to remove event topics from.</param>
		/// <param name="deviceEventInfo">List of event info of all event topics to remove.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> RemoveEventTopicsAsync(string deviceId, IReadOnlyList<DeviceEventTopicInfo> deviceEventInfo, CancellationToken ct);
	}
}
