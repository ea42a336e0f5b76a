/*
 * Keeps the stored list of NVR entries (serial number, address and port) and builds Device objects
 * from it on demand. Entries come in through AddRange: directly, from an internet site via
 * Synchronize, or from a device's cached connection info via AddAsync. Each addition rewrites the
 * whole setting value with a list deduplicated by serial number.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Common.Extensions;
using CameraCompanion.Cameras.Serializable;
using Common.Settings;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Nvr.Private
{
	[SingleInstance]
	internal class NvrService : INvrService
	{
		private readonly INvrListSetting nvrListSetting;
		private readonly ICurrentUserService currentUserService;
		private readonly IPasswordService passwordService;
		private readonly IDeviceFactory deviceFactory;
		private readonly ISecurityModeService securityModeService;
		private readonly IConnectionInfoCache connectionInfoCache;

		public NvrService(INvrListSetting nvrListSetting, ICurrentUserService currentUserService, IPasswordService passwordService, IDeviceFactory deviceFactory, ISecurityModeService securityModeService, IConnectionInfoCache connectionInfoCache)
		{
			this.nvrListSetting = nvrListSetting;
			this.currentUserService = currentUserService;
			this.passwordService = passwordService;
			this.deviceFactory = deviceFactory;
			this.securityModeService = securityModeService;
			this.connectionInfoCache = connectionInfoCache;
		}

		/// <summary>
		/// Rebuilt on each read, so every Device carries the current user name and password at the
		/// time of access.
		/// </summary>
		public IReadOnlyCollection<Device> Devices => EnumerateNvrDevices().ToReadOnlyList();

		public void Synchronize(Sites.InternetSites.InternetSite internetSite)
		{
			// Only adds and deduplicates; NVRs that are no longer on the site stay in the stored
			// list.
			AddRange(internetSite.Nvrs.Select(n => new NvrSerializable(n)).ToArray());
		}

		public void AddRange(IEnumerable<NvrSerializable> nvrDevices)
		{
			// Stored entries come before the new ones in the concatenation that is deduplicated by
			// serial number. An empty input still reassigns the setting with the unchanged list.
			var newList = nvrListSetting.Value.List
				.Concat(nvrDevices)
				.DistinctBy(n => n.SerialNumber);

			nvrListSetting.Value = new SerializableList<NvrSerializable>(newList);
		}

		public async Task AddAsync(Device nvrDevice)
		{
			var connectionInfo = await connectionInfoCache.GetConnectionInfoAsync(nvrDevice);
			// The port is stored as uint and cast back to int in ToDevice, so a port of 443
			// round-trips as 443.
			var nvrSerializable = new NvrSerializable
			{
				Address = connectionInfo.Address,
				Port = (uint)connectionInfo.Port,
				SerialNumber = nvrDevice.SerialNumber,
			};
			AddRange(new[] { nvrSerializable });
		}

		private Device ToDevice(NvrSerializable serializable)
		{
			return deviceFactory.Create(
				serializable.SerialNumber,
				new NetworkCredential(currentUserService.CurrentUserName, passwordService.Password),
				serializable.Address,
				securityModeService.GetNvrSecurityModeInfo((int)serializable.Port)
				);
		}

		private IEnumerable<Device> EnumerateNvrDevices()
		{
			return nvrListSetting.Value.List.Select(ToDevice);
		}
	}
}
