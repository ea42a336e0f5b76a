using System;

namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// The data rates of the video views that report them, as they change.
    /// </summary>
    internal interface IObservableDataRate : IObservable<VideoDataRate>
    {
    }
}
