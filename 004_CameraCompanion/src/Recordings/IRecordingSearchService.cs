/*
 * Declares a cancellable, void-returning search over a date-time interval and a SearchStarted
 * event; the interface is marked SingleInstance.
 */
using System;
using System.Threading;
using Axis.Core.DependencyInjection;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings
{
    [SingleInstance]
    public interface IRecordingSearchService
    {
        event EventHandler<SearchStartedEventArgs> SearchStarted;

        void Search(DateTimeInterval searchInterval, CancellationToken ct);
    }
}
