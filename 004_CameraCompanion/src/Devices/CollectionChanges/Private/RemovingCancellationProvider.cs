/*
 * Hands out cancellation sources that cancel themselves when a given device serial or camera
 * starts to be removed. Each source keeps the Rx subscription that watches the matching notifier
 * stream, and disposing the source ends that subscription. The caller owns each returned source
 * and must dispose it to stop listening.
 */
namespace CameraCompanion.Devices.CollectionChanges.Private
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading;

    using Axis.Core.Logging;

    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.CollectionChanges;

    internal class RemovingCancellationProvider : IRemovingCancellationProvider
    {
        private readonly IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier;
        private readonly ICameraCollectionChangeNotifier cameraCollectionChangeNotifier;

        public RemovingCancellationProvider(
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier)
        {
            this.deviceCollectionChangeNotifier = deviceCollectionChangeNotifier;
            this.cameraCollectionChangeNotifier = cameraCollectionChangeNotifier;
        }

        public CancellationTokenSource Create(string serialNumber)
        {
            var cts = new SignOutCancellationTokenSource();

            // Only a device Removing event for exactly this serial cancels the source. Adding,
            // Added, Removed and events for other serials are filtered out.
            var disposable = this.deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(n => (n.SerialNumber == serialNumber) && (n.Action == DeviceCollectionChangeAction.Removing))
                .Subscribe(n => { cts.Cancel(); });

            // The subscription is stored after Subscribe returns. An event published in between
            // still cancels the source, because the lambda already holds cts.
            cts.Register(disposable);

            return cts;
        }

        public CancellationTokenSource Create(CameraId cameraId)
        {
            var cts = new SignOutCancellationTokenSource();

            var disposable = this.cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(n => n.Cameras.Contains(c => c.Id == cameraId) && (n.Action == CameraCollectionChangeAction.Removing))
                .Subscribe(n => { cts.Cancel(); });

            cts.Register(disposable);

            return cts;
        }

        internal class SignOutCancellationTokenSource : CancellationTokenSource
        {
            private IDisposable subscription;

            internal void Register(IDisposable eventSubscription)
            {
                // Keeps only the latest subscription, so a second Register replaces the first
                // without disposing it.
                this.subscription = eventSubscription;
            }

            protected override void Dispose(bool disposing)
            {
                // Base disposal runs first. The subscription is then disposed and cleared, so a
                // repeated Dispose does nothing more, and a call with disposing false leaves the
                // subscription alone.
                base.Dispose(disposing);
                if (disposing)
                {
                    this.subscription?.Dispose();
                    this.subscription = null;
                }
            }
        }
    }
}
