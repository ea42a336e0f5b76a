using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Where the video settings dialog reports the profile settings picked; completing ends the
    /// dialog's subscriptions.
    /// </summary>
    internal interface IProfileSettingsObserver : IObserver<ProfileData>
    {
    }
}
