using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// The profile settings picked in the open video settings dialog, as they change.
    /// </summary>
    internal interface IObservableProfileSettings : IObservable<ProfileData>
    {
    }
}
