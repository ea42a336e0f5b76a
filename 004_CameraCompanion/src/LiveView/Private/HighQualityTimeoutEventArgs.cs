/*
 * Event data for a high-quality video timeout, naming the camera whose countdown expired.
 */
using CameraCompanion.Cameras;
using System;
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.LiveView.Private
{
	internal class HighQualityTimeoutEventArgs : EventArgs
    {
        public HighQualityTimeoutEventArgs(CameraId cameraId)
        {
            CameraId = cameraId;
        }

        public CameraId CameraId { get; }

    }
}
