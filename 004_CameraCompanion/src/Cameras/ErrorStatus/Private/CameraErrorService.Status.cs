using System;
using System.Collections.Concurrent;
using Axis.Vapix;
using CameraCompanion.Recordings;
using Common.Extensions;

namespace CameraCompanion.Cameras.ErrorStatus.Private
{
    /// <summary>
    /// The per-camera error status and its message, set by reported errors and by the recording
    /// search.
    /// </summary>
    partial class CameraErrorService
    {
        readonly ConcurrentDictionary<CameraId, (CameraErrorStatus Status, string Message)> statuses =
            new ConcurrentDictionary<CameraId, (CameraErrorStatus Status, string Message)>();

        public CameraErrorStatus GetStatus(Camera camera)
        {
            return statuses.TryGetValue(camera.Id, out var status) ? status.Status : CameraErrorStatus.None;
        }

        public void SetStatus(Camera camera, CameraErrorStatus status, string message)
        {
            statuses[camera.Id] = (status, message);
        }

        /// <summary>
        /// Same order as ReportErrorAsync: a trust failure is a certificate problem before it is
        /// lost contact.
        /// </summary>
        public SearchResultType GetSearchResultTypeFromException(Camera camera, Exception exception)
        {
            if (exception.IsHttpsTrustFailureException())
            {
                return SearchResultType.UntrustedCertificate;
            }

            return exception is InvalidCredentialsException ? SearchResultType.InvalidCredentials : SearchResultType.NoContact;
        }
    }
}
