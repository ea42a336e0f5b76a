/*
 * Installs and removes the Remote Access ACAP on a device through the VAPIX application client.
 * The package comes from an embedded resource chosen by the device's AcapCharacteristics.
 * UploadStartAsync uploads it and then starts it through IAcapStartStopService,
 * UploadRemotelyAsync only uploads it, and RemoveAsync removes the application by name. Known
 * failures are mapped to AcapStatus values, or in the remote upload only logged.
 */
using Axis.Vapix.Applications;
using Axis.Vapix;
using System.Threading.Tasks;
using System.Threading;
using CameraCompanion.Devices;
using CameraCompanion.Cameras;
using Common.FileSystem;
using System;
using System.IO;
using Axis.Core.Logging;
using System.Net.Http;
using Axis.Core.Contracts;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
	internal class AcapUploadRemoveService : IAcapUploadRemoveService
	{
		private readonly IApplicationClient applicationClient;
		private readonly IAssemblyResourceLoader assemblyResourceLoader;
		private readonly IAcapStartStopService acapStartStopService;
		private readonly IToVapixDeviceConverter cameraConverter;

		public AcapUploadRemoveService(IApplicationClient applicationClient, IAssemblyResourceLoader assemblyResourceLoader, IAcapStartStopService acapStartStopService, IToVapixDeviceConverter cameraConverter)
		{
			this.applicationClient = applicationClient;
			this.assemblyResourceLoader = assemblyResourceLoader;
			this.acapStartStopService = acapStartStopService;
			this.cameraConverter = cameraConverter;
		}

		/// <summary>
		/// Returns the status from StartAsync when the upload succeeds. Any other upload result, or
		/// a missing or unsupported package, gives Error, and NoContact and InvalidCredentials come
		/// from the matching exceptions. Exceptions of other types propagate.
		/// </summary>
		public async Task<AcapStatus> UploadStartAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct)
		{
			try
			{
				// The stream is opened before the VAPIX device is resolved and stays open until
				// the upload finishes, then the using block disposes it.
				using (Stream resourceStream = GetRemoteAccessApplicationStream(device, characteristics))
				{
					ApplicationUploadResult result = await applicationClient.UploadApplicationAsync(await cameraConverter.ToVapixDeviceAsync(device), () => resourceStream, ct);
					
					if (result == ApplicationUploadResult.Success)
					{
						return await acapStartStopService.StartAsync(device, ct);
					}
					return AcapStatus.Error;
				}
			}
			catch (NoContactException e)
			{
				Log.Warn("Could not contact device. Uploading of the Remote Access ACAP failed: {0}", e);
				return AcapStatus.NoContact;
			}
			catch (InvalidCredentialsException e)
			{
				Log.Warn("Failed to upload the Remote Access ACAP: {0}", e);
				return AcapStatus.InvalidCredentials;
			}
			catch (VapixProtocolException e)
			{
				Log.Warn("Failed to upload the Remote Access ACAP: {0}", e);
				return AcapStatus.Error;
			}
			catch (AcapFileException e)
			{
				Log.Warn("Remote Access ACAP file not found: {0}, {1}", e, device);
				return AcapStatus.Error;
			}
		}

		/// <summary>
		/// Logs each known failure at debug level and returns normally, since, as its log message
		/// says, losing contact is likely here because the remote connection disconnects. Only
		/// exceptions of other types reach the caller.
		/// </summary>
		public async Task UploadRemotelyAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct)
		{
			try
			{
				using (Stream resourceStream = GetRemoteAccessApplicationStream(device, characteristics))
				{
					await applicationClient.UploadApplicationAsync(await cameraConverter.ToVapixDeviceAsync(device), () => resourceStream, ct);
				}
			}
			catch (NoContactException ex)
			{
				Log.Debug("Most likely expected exception due to disconnection of the remote connection {0}. {1}", ex, device);
			}
			catch (InvalidCredentialsException ex)
			{
				Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", ex, device);
			}
			catch (VapixProtocolException ex)
			{
				Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", ex, device);
			}
			catch (AcapFileException ex)
			{
				Log.Debug("Remote Access ACAP file not found: {0}, {1}", ex, device);
			}
		}

		/// <summary>
		/// Removes the application named RemoteAccess; Success maps to Ok and any other control
		/// result to Error. No package stream is opened, so AcapFileException is not handled here.
		/// </summary>
		public async Task<AcapStatus> RemoveAsync(Device device, CancellationToken ct)
		{
			try
			{
				ApplicationControlResult result = await applicationClient.RemoveApplicationAsync(await cameraConverter.ToVapixDeviceAsync(device), "RemoteAccess", ct);

				return result == ApplicationControlResult.Success ? AcapStatus.Ok : AcapStatus.Error;
			}
			catch (NoContactException e)
			{
				Log.Warn("Could not contact device. Removing the Remote Access ACAP failed: {0}", e);
				return AcapStatus.NoContact;
			}
			catch (InvalidCredentialsException e)
			{
				Log.Warn("Failed to remove the Remote Access ACAP: {0}", e);
				return AcapStatus.InvalidCredentials;
			}
			catch (VapixProtocolException e)
			{
				Log.Warn("Failed to remove the Remote Access ACAP: {0}", e);
				return AcapStatus.Error;
			}
		}

		/// <summary>
		/// Both failure paths throw AcapFileException, which the upload methods catch. One is
		/// thrown when the characteristics do not support the ACAP, and the other wraps the
		/// InvalidOperationException the resource loader throws when the named resource cannot be
		/// loaded.
		/// </summary>
		private Stream GetRemoteAccessApplicationStream(Device device, AcapCharacteristics characteristics)
		{
			if (!characteristics.SupportsRemoteAccessAcap)
			{
				Log.Warn($"Remote access is not supported on this device. {device}");
				throw new AcapFileException($"Remote access is not supported on this device", null);
			}

			try
			{
				return assemblyResourceLoader.GetResourceStreamFromName(characteristics.RemoteAccessFileName);
			}
			catch (InvalidOperationException e)
			{
				Log.Warn("Remote Access ACAP file not found. {0}", e);
				throw new AcapFileException($"Remote Access ACAP file not found", e);
			}
		}
	}
}
