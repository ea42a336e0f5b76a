/*
 * Adapts a System.Threading.Timer to ITimer. The timer is built idle, and StartTimer schedules it
 * from Interval. Each callback raises Tick on a thread-pool thread, so UI work in handlers needs
 * dispatching.
 */
using System;
using System.Threading;
using Axis.Core.Contracts;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class TimerWrapper : ITimer
    {
        private readonly Timer timer;
        private bool isDisposed;

        public TimerWrapper()
        {
            timer = new Timer(TimerTick);
        }

        public event EventHandler<EventArgs> Tick;

        public TimeSpan Interval { get; set; }

        public void StartTimer()
        {
            ThrowIfDisposed();
            // Interval is read only here, so it must be set before starting. With 5 s, the first
            // tick comes after 5 s and then every 5 s.
            timer.Change(Interval, Interval);
        }

        public void StopTimer()
        {
            ThrowIfDisposed();
            // Here -1 is Timeout.Infinite for both due time and period, which stops further
            // callbacks without disposing the timer.
            timer.Change(-1, -1);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void OnTick(EventArgs e)
        {
            RaiseEvent(Tick, e);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The isDisposed flag makes repeated Dispose calls harmless and makes StartTimer and
            // StopTimer throw afterwards.
            if (!isDisposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }
                isDisposed = true;
            }
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void TimerTick(object state)
        {
            OnTick(EventArgs.Empty);
        }

        private void DisposeManagedResources()
        {
            timer.Dispose();
        }

        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
    }
}
