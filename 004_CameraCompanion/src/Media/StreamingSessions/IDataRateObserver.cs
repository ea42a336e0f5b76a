using System;

namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// Where video views report the data rate of their stream.
    /// </summary>
    internal interface IDataRateObserver : IObserver<VideoDataRate>
    {
    }
}
