/*
 * Adds and removes event topics on a device through the devices client wrapper. GetTopics selects
 * the topic list from the event topic provider by event kind, and the VMD list grows with the
 * video source count. Each public method checks the device id first, then sends one request per
 * topic in order and stops at the first one that fails with a warning, so topics already added or
 * removed before the failure stay that way.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.NorraRia.Devices.Events.Private;
using CameraCompanion.Metadata;
using CameraCompanion.Wrappers.Connect.Devices;

namespace CameraCompanion.NorraRia.Devices.Events.Private
{
	internal class DeviceEventConfigurationService : IDeviceEventConfigurationService
	{
		private readonly IDevicesClientWrapper devicesClientWrapper;
		private readonly IEventTopicProvider eventTopicProvider;

		public DeviceEventConfigurationService(
			IDevicesClientWrapper devicesClientWrapper,
			IEventTopicProvider eventTopicProvider)
		{
			this.devicesClientWrapper = devicesClientWrapper;
			this.eventTopicProvider = eventTopicProvider;
		}

		public async Task<bool> AddVmdEventTopicsAsync(string deviceId, int videoSourceCount, CancellationToken ct)
		{
			deviceId.RequiresNotNullOrWhiteSpace();

			var deviceEventType = GetTopics(DeviceEvent.Vmd, videoSourceCount);

			foreach (var topic in deviceEventType)
			{
				if (!await devicesClientWrapper.AddDeviceEventTopicAsync(deviceId, topic, ct))
				{
					Log.Warn($"Could not add topic: {topic} for device with id: {deviceId}.");
					return false;
				}
			}

			return true;
		}

		public async Task<bool> AddDoorStationEventTopicAsync(string deviceId, CancellationToken ct)
		{
			deviceId.RequiresNotNullOrWhiteSpace();

			var deviceEventTypes = GetTopics(DeviceEvent.DoorStation);

			foreach (var topic in deviceEventTypes)
			{
				if (!await devicesClientWrapper.AddDeviceEventTopicAsync(deviceId, topic, ct))
				{
					Log.Warn($"Could not add topic: {topic} for device with id: {deviceId}.");
					return false;
				}
			}

			return true;
		}

		public async Task<bool> RemoveEventTopicsAsync(string deviceId, IReadOnlyList<DeviceEventTopicInfo> deviceEventInfo, CancellationToken ct)
		{
			deviceId.RequiresNotNullOrWhiteSpace();

			// An empty list sends no requests and returns true; a null list throws when
			// enumerated.
			foreach (var info in deviceEventInfo)
			{
				if (!await RemoveEventTopicAsync(deviceId, info, ct))
				{
					Log.Warn($"Could not remove topic: {info.Topic} from device: {deviceId}.");
					return false;
				}
			}

			return true;
		}

		private Task<bool> RemoveEventTopicAsync(string deviceId, DeviceEventTopicInfo deviceEventTopicInfo, CancellationToken ct)
		{
			// Removal goes by the topic info's Id; its Topic string is only used in the warning
			// log.
			return devicesClientWrapper.RemoveDeviceEventTopicAsync(deviceId, deviceEventTopicInfo.Id, ct);
		}

		/// <summary>
		/// The default of one video source matters only for the VMD case; the door station list
		/// ignores it.
		/// </summary>
		private IReadOnlyList<string> GetTopics(DeviceEvent deviceEvent, int nbrOfVideoSources = 1)
		{
			switch (deviceEvent)
			{
				case DeviceEvent.Vmd:
					return eventTopicProvider.VmdTopics(nbrOfVideoSources);
				case DeviceEvent.DoorStation:
					return eventTopicProvider.DoorStationTopics();
				default:
					// Reached only for a DeviceEvent value outside the two handled cases, such as
					// an integer cast to the enum.
					throw new ArgumentOutOfRangeException(nameof(deviceEvent), deviceEvent, null);
			}
		}
	}
}
