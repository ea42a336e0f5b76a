/*
 * Keeps the currently selected device serial number and pushes each change to subscribers through
 * a Reactive subject. NotifySelectionChange stores the new serial and then raises a
 * DeviceSelectionChangedNotification. TryGet reads the stored value back. Dispose disposes the
 * subject, and pushing to it after that fails in Rx.
 */
using System;
using System.Reactive.Subjects;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Configuration.NonCameraDeviceConfig;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.Private
{
    [SingleInstance]
    internal class DeviceSelectionMediator : IDeviceSelectionNotifier, IDeviceSelectionPublisher, IDeviceSelectionService, IAutoStartedPlugin, IDisposable
    {
        /// <summary>
        /// A plain subject replays nothing, so a late subscriber only sees changes made after it
        /// subscribed and must call TryGet for the current value.
        /// </summary>
        private readonly Subject<DeviceSelectionChangedNotification> subject = new Subject<DeviceSelectionChangedNotification>();
        private string serial;

        public IObservable<DeviceSelectionChangedNotification> DeviceSelectionChange
        {
            get { return subject; }
        }

        public void NotifySelectionChange(string serialNumber)
        {
            serialNumber.RequiresNotNull(nameof(serialNumber));

            // Repeats of the stored serial are dropped. The stored value starts as null, so the
            // first non-null call always publishes, even an empty string, which is logged as "No
            // device".
            if (!serialNumber.Equals(serial))
            {
                var deviceInfo = string.IsNullOrEmpty(serialNumber) ? "No device" : serialNumber;
                Log.Debug($"Device selection changed: {deviceInfo}.");
                serial = serialNumber;
                subject.OnNext(new DeviceSelectionChangedNotification(serialNumber));
            }
        }

        public bool TryGet(out string serialNumber)
        {
            serialNumber = serial;
            // The stored value is always handed out, but empty or whitespace-only counts as no
            // selection and returns false.
            return !string.IsNullOrWhiteSpace(serialNumber);
        }

        public void Start()
        {
            // No code needed.
        }

        public void Dispose()
        {
            subject.Dispose();
        }
    }
}
