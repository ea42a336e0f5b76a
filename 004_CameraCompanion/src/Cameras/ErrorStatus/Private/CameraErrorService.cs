/*
 * Turns exceptions reported for a camera into typed camera error objects and publishes them on one
 * observable stream. ReportErrorAsync logs each report, then tests the exception against an
 * ordered chain of kinds, and the first match decides which error is published. Storage, generic
 * Vapix and firmware failures also call SetStatus with the exception message before publishing.
 * Vapix failures first ask the repairer whether gateway configuration is missing. Exceptions that
 * match no kind are rethrown to the caller. Pre-built errors can also be pushed directly through
 * ReportValidationError.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using Axis.MediaStreaming;
using Axis.Vapix;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Firmware.PostOperations;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using NvrNoContactException = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrNoContactException; // the one the Nvr client wrappers throw
using CameraCompanion.Recordings.ActionRules;
using Common.Extensions;

namespace CameraCompanion.Cameras.ErrorStatus.Private
{
    [SingleInstance]
    partial class CameraErrorService : IDisposable, ICameraErrorService
    {
        /// <summary>
        /// Consulted only for VapixException, to decide between a configuration error and a generic
        /// camera error.
        /// </summary>
        readonly INvrMissingGatewayConfigurationRepairer nvrCameraConfigurationService;
        /// <summary>
        /// Shared by both report methods. Subscribers receive only errors published after they
        /// subscribe, because a plain Subject keeps no history.
        /// </summary>
        readonly Subject<ICameraError> cameraErrorSubject = new Subject<ICameraError>();

        public CameraErrorService(INvrMissingGatewayConfigurationRepairer nvrCameraConfigurationService)
        {
            this.nvrCameraConfigurationService = nvrCameraConfigurationService;
        }

        /// <summary>
        /// Exposed as IObservable so callers can subscribe but cannot push values or complete the
        /// stream.
        /// </summary>
        public IObservable<ICameraError> CameraError => cameraErrorSubject;

        /// <summary>
        /// Both arguments are required. The warning is logged before classification, so even
        /// exceptions that are later rethrown are logged.
        /// </summary>
        public async Task ReportErrorAsync(Camera camera, Exception exception)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(exception, nameof(exception));

            Log.Warn("Error occurred for camera {0}, {1}", camera, exception);

            // Checked before the type tests, so an HTTPS trust failure is reported as an untrusted
            // certificate whatever its exception type.
            if (exception.IsHttpsTrustFailureException())
            {
                cameraErrorSubject.OnNext(new UntrustedCertificateError(camera));
            }
            else if (exception is Axis.Vapix.NoContactException
                    || exception is Axis.MediaStreaming.NoContactException
                    || exception is NvrNoContactException)
            {
                // Three different NoContactException types, from Vapix, media streaming and the
                // Nvr wrappers, all map to the same error.
                cameraErrorSubject.OnNext(new NoContactError(camera));
            }
            else if (exception is InvalidCredentialsException)
            {
                cameraErrorSubject.OnNext(new InvalidCredentialsError(camera));
            }
            else if (exception is RepairableConfigurationException)
            {
                cameraErrorSubject.OnNext(new ConfigurationError(camera));
            }
            else if (exception is UpgradeStreamProfilesAndActionRulesException)
            {
                cameraErrorSubject.OnNext(new ConfigurationOutdatedError(camera));
            }
            else if (exception is DeviceDiskException)
            {
                // Storage is the only branch that records the Storage status category rather than
                // Generic.
                SetStatus(camera, CameraErrorStatus.Storage, exception.Message);
                cameraErrorSubject.OnNext(new StorageError(camera));
            }
            else if (exception is VapixException)
            {
                // The await can suspend, so the error is published after the repairer replies. A
                // true result changes the outcome from a generic camera error to
                // ConfigurationError.
                if (await nvrCameraConfigurationService.MissingGatewayConfigurationAsync(camera))
                {
                    cameraErrorSubject.OnNext(new ConfigurationError(camera));
                }
                else
                {
                    SetStatus(camera, CameraErrorStatus.Generic, exception.Message);
                    cameraErrorSubject.OnNext(new CameraError(camera));
                }
            }
            else if (exception is FirmwareException
                    || exception is FirmwareFileException
                    || exception is PostFirmwareOperationException)
            {
                SetStatus(camera, CameraErrorStatus.Generic, exception.Message);
                cameraErrorSubject.OnNext(new CameraError(camera));
            }
            else
            {
                // Unrecognized exceptions are not turned into errors. They propagate from the
                // returned task to the caller.
                exception.Rethrow();
            }
        }

        /// <summary>
        /// Publishes a caller-built error as it is, without logging, status recording or
        /// classification.
        /// </summary>
        public void ReportValidationError(ICameraError cameraError)
        {
            cameraErrorSubject.OnNext(cameraError);
        }

        public void Dispose()
        {
            // After disposal, calling either report method throws ObjectDisposedException from the
            // subject.
            cameraErrorSubject.Dispose();
        }
    }
}
