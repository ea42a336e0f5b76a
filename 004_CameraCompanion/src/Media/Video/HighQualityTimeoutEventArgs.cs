/*
 * Immutable event data carrying only the CameraId given at construction.
 */
using System;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.Video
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
