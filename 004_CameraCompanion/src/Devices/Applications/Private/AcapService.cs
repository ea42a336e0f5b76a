/*
 * Lists, uploads, starts, stops and removes applications on a Device by delegating each call to
 * the application client wrapper. The client results are turned into a bool or an AcapStatus.
 * Upload reads the package from an assembly resource named by the install info's FileName and
 * disposes that stream afterwards. Start, stop and uninstall catch VapixException and return
 * AcapStatus.Error, so callers see those failures as a status. Upload returns false instead, for
 * both VapixException and IOException. The only state is the two injected collaborators, so no
 * call order is required.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Applications;
using Common.FileSystem;
using CameraCompanion.Wrappers.Vapix.Application;

namespace CameraCompanion.Devices.Applications.Private
{
	internal class AcapService : IAcapService
	{
		private readonly IApplicationClientWrapper applicationClientWrapper;

		private readonly IAssemblyResourceLoader assemblyResourceLoader;

		public AcapService (IAssemblyResourceLoader assemblyResourceLoader, IApplicationClientWrapper applicationClientWrapper)
		{
			this.assemblyResourceLoader = assemblyResourceLoader;
			this.applicationClientWrapper = applicationClientWrapper;
		}

		public async Task<IEnumerable<CameraApplication>> GetInstalledApplicationsAsync (Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull (device);
			return await applicationClientWrapper.ListInstalledApplicationsAsync (device, ct).NoMarshalling ();
		}

		public async Task<bool> UploadAcapAsync (Device device, AcapInstallInfo acapInstallInfo, CancellationToken ct)
		{
			Parameter.RequiresNotNull (device);
			Parameter.RequiresNotNull (acapInstallInfo);
			// An install info that reports no support ends the upload with false before any
			// resource is opened or any request is sent.
			if (!acapInstallInfo.IsAcapSupported) {
				Log.Warn ($"Acap {acapInstallInfo.FileName} not supported on {device}. Canceling acap upload.");
				return false;
			}
			try {
				var stream = GetApplicationStream (acapInstallInfo.FileName);
				try {
					Log.Info ($"Uploading acap {acapInstallInfo.FileName} to device {device}.");
					return IsUploadResultSuccessful (await applicationClientWrapper.UploadApplicationAsync (device, stream, ct).NoMarshalling (), device, acapInstallInfo.FileName);
				} finally {
					// The stream is disposed whether the upload succeeds, fails or throws, and the
					// null check keeps Dispose from being called on no stream.
					if (stream != null)
						((IDisposable)stream).Dispose ();
				}
			} catch (Exception ex) when (ex.IsNotFatal ()) {
				// Fatal exceptions are already excluded by the filter. Of the rest, only
				// VapixException and IOException become a false result; every other exception is
				// rethrown unchanged.
				if (ex is VapixException || ex is IOException) {
					Log.Warn ($"Failed to upload acap {acapInstallInfo.FileName} to {device}. Error {ex}.");
					return false;
				}
				throw;
			}
		}

		public async Task<AcapStatus> StartAcapAsync (Device device, string applicationName, CancellationToken ct)
		{
			Parameter.RequiresNotNull (device);
			Parameter.RequiresNotNullOrWhiteSpace (applicationName);
			try {
				Log.Info ($"Starting acap {applicationName} on device {device}.");
				var result = await applicationClientWrapper.StartApplicationAsync (device, applicationName, ct).NoMarshalling ();
				return WrapApplicationControlStatusResult (result);
			} catch (VapixException ex) {
				Log.Warn ($"Failed to start acap {applicationName} on device {device}. Error {ex}.");
				return AcapStatus.Error;
			}
		}

		public async Task<AcapStatus> StopAcapAsync (Device device, string applicationName, CancellationToken ct)
		{
			Parameter.RequiresNotNull (device);
			Parameter.RequiresNotNullOrWhiteSpace (applicationName);
			Log.Info ($"Stopping acap {applicationName} on device {device}.");
			AcapStatus acapStatus;
			try {
				var result = await applicationClientWrapper.StopApplicationAsync (device, applicationName, ct).NoMarshalling ();
				acapStatus = WrapApplicationControlStatusResult (result);
			} catch (VapixException ex) {
				Log.Warn ($"Failed to stop acap {applicationName} on device {device}. Error {ex}.");
				acapStatus = AcapStatus.Error;
			}
			// Logging after the try gives a single outcome message, whether the status came from
			// the client or from a caught exception.
			if (acapStatus == AcapStatus.Success) {
				Log.Info ($"Acap {applicationName} successfully stopped on device {device}.");
			} else {
				Log.Warn ($"Acap {applicationName} was not stopped on device {device}. Status: {acapStatus}");
			}
			return acapStatus;
		}

		public async Task<AcapStatus> UninstallAcapAsync (Device device, string applicationName, CancellationToken ct)
		{
			Parameter.RequiresNotNull (device);
			Parameter.RequiresNotNullOrWhiteSpace (applicationName);
			AcapStatus acapStatus;
			try {
				Log.Info ($"Removing acap {applicationName} from device {device}.");
				var result = await applicationClientWrapper.RemoveApplicationAsync (device, applicationName, ct).NoMarshalling ();
				acapStatus = WrapApplicationControlStatusResult (result);
			} catch (VapixException ex) {
				Log.Warn ($"Failed to remove {applicationName} from device {device}. Error {ex}.");
				acapStatus = AcapStatus.Error;
			}
			if (acapStatus == AcapStatus.Success) {
				Log.Info ($"Acap {applicationName} successfully removed from device {device}.");
			} else {
				Log.Warn ($"Acap {applicationName} was not removed from device {device}. Status: {acapStatus}");
			}
			return acapStatus;
		}

		private Stream GetApplicationStream (string fileName)
		{
			return assemblyResourceLoader.GetResourceStreamFromName (fileName);
		}

		/// <summary>
		/// Every result other than Success is logged with its value and reported as failure.
		/// </summary>
		private static bool IsUploadResultSuccessful(ApplicationUploadResult result, Device device, string applicationName)
		{
			switch (result) {
				case ApplicationUploadResult.Success:
					return true;
			}
			Log.Warn ($"Failed to upload acap {applicationName} on device {device}. Status {result}.");
			return false;
		}

		/// <summary>
		/// Each known control result maps one-to-one, except UnspecifiedError, which becomes Error;
		/// any value not listed yields Unknown rather than throwing.
		/// </summary>
		private static AcapStatus WrapApplicationControlStatusResult (ApplicationControlResult result)
		{
			switch (result) {
				case ApplicationControlResult.Success:
					return AcapStatus.Success;
				case ApplicationControlResult.ApplicationNotFound:
					return AcapStatus.ApplicationNotFound;
				case ApplicationControlResult.ApplicationAlreadyRunning:
					return AcapStatus.ApplicationAlreadyRunning;
				case ApplicationControlResult.ApplicationNotRunning:
					return AcapStatus.ApplicationNotRunning;
				case ApplicationControlResult.CouldNotStartApplication:
					return AcapStatus.CouldNotStartApplication;
				case ApplicationControlResult.UnspecifiedError:
					return AcapStatus.Error;
			}
			return AcapStatus.Unknown;
		}
	}
}
