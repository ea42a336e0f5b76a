/*
 * Contract for per-camera high-quality video countdowns: start or stop a countdown, query whether
 * high quality is allowed, and receive an event on timeout.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.Video
{
    internal interface ITurnVideoTimeoutService
    {
        event EventHandler<HighQualityTimeoutEventArgs> HighQualityTimeout;
        Task StartCountdownAsync(Camera camera);
        void StopCountdown(CameraId cameraId);
        bool IsHighQualityAllowed(CameraId cameraId);
    }
}
