/*
 * Hides the mouse pointer once five seconds pass without a call to ShowMouseCursor, and shows it
 * again on demand. A repeating timer compares the time since the last show with the timeout. Once
 * it is reached, the timer sets the WPF override cursor to none on the UI thread. Suspend stops
 * the timer and marks it for restart by Unsuspend.
 */
using System;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.UI.UIDispatcher;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    [SingleInstance]
    internal class MouseCursorHandler : IMouseCursorHandler
    {
        private readonly TimeSpan timeoutToHide = TimeSpan.FromSeconds(5);
        private readonly ITimeSource timeSource;
        private readonly IDispatcherService dispatcherService;
        private readonly Func<ITimer> timerProvider;
        /// <summary>
        /// This holds the DateTime default until ShowMouseCursor first runs, so a tick before then
        /// hides the pointer at once.
        /// </summary>
        private DateTime lastMouseMove;
        private ITimer timer;
        private bool isStarted;
        private bool isSuspended;

        public MouseCursorHandler(ITimeSource timeSource, IDispatcherService dispatcherService, Func<ITimer> timerProvider)
        {
            Parameter.RequiresNotNull(timeSource);
            Parameter.RequiresNotNull(dispatcherService);
            Parameter.RequiresNotNull(timerProvider);
            this.timeSource = timeSource;
            this.dispatcherService = dispatcherService;
            this.timerProvider = timerProvider;
        }

        public void StartHideCursorTimer()
        {
            if (!isStarted)
            {
                timer = timerProvider.Invoke();
                timer.Tick += TimerTick;
                // The check interval equals the timeout, so the pointer hides 5 to 10 seconds
                // after the last show. For example, if shown at 3 s, the tick at 5 s sees 2 s and
                // the tick at 10 s sees 7 s, then hides it.
                timer.Interval = timeoutToHide;
                timer.StartTimer();
                isStarted = true;
            }
        }

        public void StopHideCursorTimer()
        {
            if (isStarted)
            {
                timer.Tick -= TimerTick;
                timer.StopTimer();
                timer.Dispose();
                timer = null;
                isStarted = false;
                // Because this clears isSuspended, Suspend sets its flag only after calling this
                // method.
                isSuspended = false;
            }
            ShowMouseCursor();
        }

        public void Suspend()
        {
            StopHideCursorTimer();
            isSuspended = true;
        }

        public void Unsuspend()
        {
            if (isSuspended)
            {
                StartHideCursorTimer();
                isSuspended = false;
            }
        }

        public void ShowMouseCursor()
        {
            lastMouseMove = timeSource.GetLocalTime();
            dispatcherService.BeginDispatchOnUIThread(() => { Mouse.OverrideCursor = null; });
        }

        public bool IsTimerActive()
        {
            return timer != null;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            if (timeSource.GetLocalTime() - lastMouseMove >= timeoutToHide)
            {
                dispatcherService.BeginDispatchOnUIThread(() => { Mouse.OverrideCursor = Cursors.None; });
            }
        }
    }
}
