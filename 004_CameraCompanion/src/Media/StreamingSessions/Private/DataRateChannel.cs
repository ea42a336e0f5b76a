using System;
using System.Reactive.Subjects;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    /// <summary>
    /// Carries the data rates reported by video views to the view models that show them.
    /// </summary>
    [SingleInstance]
    internal class DataRateChannel : IObservableDataRate, IDataRateObserver
    {
        private readonly Subject<VideoDataRate> subject = new Subject<VideoDataRate>();

        public IDisposable Subscribe(IObserver<VideoDataRate> observer) => subject.Subscribe(observer);

        public void OnNext(VideoDataRate value) => subject.OnNext(value);

        /// <summary>
        /// One view's stream ending or failing does not end the channel for the others.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
