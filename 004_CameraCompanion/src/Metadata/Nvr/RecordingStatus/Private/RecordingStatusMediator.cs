/*
 * Relays recording status notifications from publishers to subscribers through one Rx subject, so
 * a single instance serves as both notifier and publisher. Publish delivers synchronously to
 * current subscribers, and publishes after Dispose are silently dropped.
 */
using System;
using System.Reactive.Subjects;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationStartup.Services;

namespace CameraCompanion.Metadata.Nvr.RecordingStatus.Private
{
    [SingleInstance]
    internal class RecordingStatusMediator : IRecordingStatusNotifier, IRecordingStatusPublisher, IAutoStartedPlugin, IDisposable
    {
        private readonly Subject<RecordingStatusNotification> subject =
            new Subject<RecordingStatusNotification>();

        /// <summary>
        /// Returns the subject itself, so subscribers only receive notifications published after
        /// they subscribe.
        /// </summary>
        public IObservable<RecordingStatusNotification> StorageRecordingStatusChanged => subject;

        public void Publish(RecordingStatusNotification notification)
        {
            Parameter.RequiresNotNull(notification);

            if (subject.IsDisposed)
            {
                return;
            }

            Log.Debug($"Publishing: {notification}");
            subject.OnNext(notification);
        }

        public void Dispose()
        {
            subject.Dispose();
        }

        public void Start()
        {
        }
    }
}
