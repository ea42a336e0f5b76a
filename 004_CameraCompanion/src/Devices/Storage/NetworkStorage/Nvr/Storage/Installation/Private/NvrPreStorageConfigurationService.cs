namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Axis.Core.Contracts;
	using Axis.Core.Logging;

	/// <summary>
	/// Runs pre storage configurations from a global aspect and not from the nvr specific installation.
	/// </summary>
	internal class NvrPreStorageConfigurationService : INvrPreStorageConfigurationService
	{
		private readonly INvrIpv6InstallationService nvrIpv6InstallationService;
		private readonly INvrDateTimeInstallationService nvrDateTimeInstallationService;

		/// <summary>
		/// Initializes a new instance of the <see cref="NvrPreStorageConfigurationService"/> class.
		/// </summary>
		/// <param name="nvrIpv6InstallationService">An <see cref="INvrIpv6InstallationService"/>.</param>
		/// <param name="nvrDateTimeInstallationService">An <see cref="INvrDateTimeInstallationService"/>.</param>
		public NvrPreStorageConfigurationService(
			INvrIpv6InstallationService nvrIpv6InstallationService,
			INvrDateTimeInstallationService nvrDateTimeInstallationService)
		{
			this.nvrIpv6InstallationService = nvrIpv6InstallationService;
			this.nvrDateTimeInstallationService = nvrDateTimeInstallationService;
		}

		/// <inheritdoc/>
		public Task InstallAsync(IEnumerable<Device> nvrDevices)
		{
			nvrDevices.RequiresNotNull();
			// nvrDevices is enumerated here and again by Select, so a lazy sequence is evaluated
			// twice.
			Log.Info($"Running pre storage configuration on {string.Join(", ", nvrDevices)}");
			// All NVRs are configured at once; the returned task faults if any one fails, but the
			// others still run to completion.
			return Task.WhenAll(nvrDevices.Select(this.InstallAsync));
		}

		/// <summary>
		/// Runs the pre storage configuration on a single NVR.
		/// </summary>
		/// <param name="device">The NVR device.</param>
		/// <returns>A <see cref="Task"/>.</returns>
		public async Task InstallAsync(Device device)
		{
			device.RequiresNotNull();
			// IPv6 preparation runs before the time setting, one after the other on each NVR; if
			// it throws, the time is not set.
			await this.nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(device, CancellationToken.None);
			// Uses CancellationToken.None, so this step cannot be cancelled once it starts.
			await this.nvrDateTimeInstallationService.SetDateTimeAsync(device, CancellationToken.None);
		}
	}
}
