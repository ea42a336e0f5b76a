/*
 * Declares an internal per-camera countdown that starts with a Camera, is stopped or queried by
 * CameraId, and reports expiry through HighQualityTimeout.
 */
using CameraCompanion.Cameras;
using System;

namespace CameraCompanion.LiveView.Private
{
    internal interface ITurnVideoTimeoutService
    {
        event EventHandler<HighQualityTimeoutEventArgs> HighQualityTimeout;

        void StartCountdown(Camera camera);
        void StopCountdown(CameraId cameraId);
        bool IsHighQualityAllowed(CameraId cameraId);
    }
}
