/*
 * Declares where callers obtain a Reactive Extensions scheduler.
 */
using System.Reactive.Concurrency;

namespace CameraCompanion.Common.UI.Scheduling.UI.Scheduling
{
    public interface ISchedulerProvider
    {
        IScheduler GetScheduler();
    }
}
