namespace CameraCompanion.LiveView.Private
{
    using System;

    using Axis.Core.DependencyInjection;

    /// <summary>
    /// One instance, so the full-screen window that opens the split and the live view that listens
    /// share the event.
    /// </summary>
    [SingleInstance]
    internal class SplitViewOpenedNotifier : ISplitViewOpenedNotifier
    {
        public event EventHandler SplitViewOpened;

        public void NotifySplitViewOpened()
        {
            this.SplitViewOpened?.Invoke(this, EventArgs.Empty);
        }
    }
}
