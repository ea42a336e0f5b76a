/*
 * Declares a source of successive reconnection intervals that can be reset.
 */
using System;

namespace CameraCompanion.Media.Video
{
    internal interface IReconnectionTimer
    {
        TimeSpan NextReconnectionInterval();

        void Reset();
    }
}
