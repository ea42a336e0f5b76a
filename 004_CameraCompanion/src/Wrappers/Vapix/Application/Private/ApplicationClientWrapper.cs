/*
 * Exposes application management for a Device. Each method awaits the converter to turn the Device
 * into a VapixDevice, passes it with the other arguments and the cancellation token to the
 * application client, and returns that client's result unchanged. No method here checks arguments,
 * logs or catches exceptions, so converter and client failures reach the caller as they are. The
 * wrapper keeps no state of its own beyond the two injected collaborators.
 */
using Axis.Vapix;
using Axis.Vapix.Applications;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Application.Private
{
	internal class ApplicationClientWrapper : IApplicationClientWrapper
	{
		private readonly IApplicationClient applicationClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public ApplicationClientWrapper(IApplicationClient applicationClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.applicationClient = applicationClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task<ApplicationControlResult> RemoveApplicationAsync(
			Device device,
			string applicationName,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.applicationClient.RemoveApplicationAsync(vapixDevice, applicationName, ct);
		}

		public async Task<ApplicationUploadResult> UploadApplicationAsync(
			Device device,
			Stream application,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// The client receives a factory rather than the stream. The lambda returns the same
			// Stream object every time it is called and never reopens or rewinds it. The wrapper
			// does not dispose the stream, so the caller owns it and must keep it open until the
			// returned task completes.
			return await this.applicationClient.UploadApplicationAsync(vapixDevice, () => application, ct);
		}

		public async Task<ApplicationResult> SetApplicationConfigurationAsync(
			Device device,
			string applicationName,
			System.Xml.Linq.XDocument configuration,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.applicationClient.SetApplicationConfigurationAsync(vapixDevice, applicationName, configuration, ct);
		}

		public async Task<System.Xml.Linq.XDocument> GetApplicationConfigurationAsync(
			Device device,
			string applicationName,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.applicationClient.GetApplicationConfigurationAsync(vapixDevice, applicationName, ct);
		}

		public async Task<LicenseKeyUploadResult> UploadAndInstallLicenseKeyAsync(
			Device device,
			Stream licenseKey,
			string applicationName,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// Unlike the application upload, the license key stream is passed directly rather than
			// through a factory. The caller still owns and disposes it.
			return await this.applicationClient.UploadAndInstallLicenseKeyAsync(vapixDevice, licenseKey, applicationName, ct);
		}

		public async Task<ApplicationControlResult> StartApplicationAsync(
			Device device,
			string applicationName,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.applicationClient.StartApplicationAsync(vapixDevice, applicationName, ct);
		}

		public async Task<ApplicationControlResult> StopApplicationAsync(
			Device device,
			string applicationName,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.applicationClient.StopApplicationAsync(vapixDevice, applicationName, ct);
		}

		public async Task<System.Collections.Generic.IEnumerable<CameraApplication>> ListInstalledApplicationsAsync(
			Device device,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.applicationClient.ListInstalledApplicationsAsync(vapixDevice, ct);
		}

		/// <summary>
		/// Same flow as ListInstalledApplicationsAsync, but it calls the client's V2 listing and
		/// returns CameraApplicationV2 items.
		/// </summary>
		public async Task<System.Collections.Generic.IEnumerable<CameraApplicationV2>> ListInstalledApplicationsV2Async(
			Device device,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.applicationClient.ListInstalledApplicationsV2Async(vapixDevice, ct);
		}
	}
}
