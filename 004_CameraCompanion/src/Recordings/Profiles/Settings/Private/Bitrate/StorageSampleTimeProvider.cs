/*
 * Supplies a fixed two-second sampling interval for the storage estimate.
 */
using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class StorageSampleTimeProvider : IStorageSampleTimeProvider
    {
        public TimeSpan SampleTime => TimeSpan.FromSeconds(2);
    }
}
