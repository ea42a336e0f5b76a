/*
 * Tracks whether each device's metadata connection is up. NotifyStateChanged logs each change and
 * pushes a notification, which SystemReadyMediator consumes to mark disconnected devices as not
 * ready.
 */
using System;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Common;
using ReactiveExtensions = Common.ReactiveExtensions;

namespace CameraCompanion.Metadata.Private
{
    [SingleInstance]
    internal class MetadataServiceStateMediator : IMetadataServiceStateMediator
    {
        /// <summary>
        /// The subject is created with the serial number as its key selector, so notifications are
        /// tracked per device.
        /// </summary>
        private readonly ReactiveExtensions.IDistinctReplaySubject<StateChangedNotification> subject =
            ReactiveExtensions.DistinctReplaySubjectFactory<StateChangedNotification>.Create(n => n.SerialNumber);

        public IObservable<StateChangedNotification> StateChangedNotification => subject;

        public void NotifyStateChanged(string serial,
            bool isConnected)
        {
            Log.Info($"Metadata state changed: {serial}. IsConnected {isConnected}.");
            subject.OnNext(new StateChangedNotification(serial, isConnected));
        }
    }
}
