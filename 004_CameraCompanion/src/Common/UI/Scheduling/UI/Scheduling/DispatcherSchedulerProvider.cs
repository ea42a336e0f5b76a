using System.Reactive.Concurrency;

namespace CameraCompanion.Common.UI.Scheduling.UI.Scheduling
{
    /// <summary>
    /// Provides a dispatcher scheduler for the view models.
    /// </summary>
    internal class DispatcherSchedulerProvider : ISchedulerProvider
    {
        /// <inheritdoc />
        public IScheduler GetScheduler()
        {
            // Bound to the dispatcher of the thread that calls this method, so it should be called
            // on the UI thread.
            return DispatcherScheduler.Current;
        }
    }
}
