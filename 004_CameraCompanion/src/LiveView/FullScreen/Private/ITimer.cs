using System;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal interface ITimer : IDisposable
    {
        event EventHandler<EventArgs> Tick;

        TimeSpan Interval { get; set; }

        void StartTimer();

        void StopTimer();
    }
}
