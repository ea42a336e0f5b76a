using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Picks made in quick succession restart the preview once, with the last one.
    /// </summary>
    internal class ProfileChangeDelay : IProfileChangeDelay
    {
        public TimeSpan Delay => TimeSpan.FromSeconds(1);
    }
}
