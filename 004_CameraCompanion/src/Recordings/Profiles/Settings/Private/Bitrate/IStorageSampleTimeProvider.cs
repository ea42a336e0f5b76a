/*
 * Supplies a single TimeSpan named as the storage sample time.
 */
using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal interface IStorageSampleTimeProvider
    {
        TimeSpan SampleTime { get; }
    }
}
