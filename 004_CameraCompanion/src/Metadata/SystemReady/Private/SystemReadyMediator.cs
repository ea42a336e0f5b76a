/*
 * Central per-device system-ready stream, which SystemReadyService waits on. Ready flags come in
 * through NotifySystemReadyChanged, from the event processor and from metadata connection changes,
 * and go out through SystemReadyChangedNotification. A device whose metadata connection reports
 * disconnected is marked not ready, so an earlier ready flag does not outlive the connection.
 */
using System;
using System.Reactive.Linq;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Contracts;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Metadata.Private;
using Common;
using ReactiveExtensions = Common.ReactiveExtensions;

namespace CameraCompanion.Metadata.SystemReady.Private
{
    [SingleInstance]
    internal class SystemReadyMediator : ISystemReadyMediator, IAutoStartedPlugin
    {
        private readonly ReactiveExtensions.IDistinctReplaySubject<SystemReadyChangedNotification> subject =
            ReactiveExtensions.DistinctReplaySubjectFactory<SystemReadyChangedNotification>.Create(n => n.SerialNumber);

        private readonly IDisposable metadataServiceStateSubscription;

        public SystemReadyMediator(IMetadataServiceStateMediator metadataServiceStateMediator)
        {
            // The subscription is made in the constructor, so disconnects are tracked from
            // creation until Dispose. Connected notifications are filtered out, which leaves
            // readiness to be set by the device's own system-ready event.
            metadataServiceStateSubscription = metadataServiceStateMediator
                .StateChangedNotification
                .Where(n => !n.IsConnected)
                .Subscribe(n => this.NotifySystemReadyChanged(n.SerialNumber, false));
        }

        public IObservable<SystemReadyChangedNotification> SystemReadyChangedNotification => subject;

        public void NotifySystemReadyChanged(string serialNumber, bool isReady)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Log.Info($"System ready notification: {serialNumber}:{isReady}.");
            subject.OnNext(new SystemReadyChangedNotification(serialNumber, isReady));
        }

        /// <summary>
        /// Does nothing, because the work is already wired up in the constructor.
        /// </summary>
        public void Start()
        {
        }

        public void Dispose()
        {
            metadataServiceStateSubscription.Dispose();
        }
    }
}
