/*
 * Supplies a single TimeSpan delay, named for profile changes.
 */
using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    interface IProfileChangeDelay
    {
        TimeSpan Delay { get; }
    }
}
