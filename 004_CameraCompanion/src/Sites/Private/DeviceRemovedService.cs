/*
 * Clears per-device security state when a device leaves the collection. After Start, the service
 * listens to device collection changes and keeps only Removed notifications. For each one, it
 * removes the device's certificate from both the trusted device cache and the trusted gateway
 * cache, then resets the device's cached connection info to HTTP. Nothing is observed before
 * Start, and Dispose ends the subscription.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Sites.Private
{
    internal class DeviceRemovedService : IAutoStartedPlugin, IDisposable
    {
        private readonly IResettableDeviceConnectionInfoCache resettableDeviceConnectionInfoCache;
        private readonly ITrustedGatewayCertificateCache trustedGatewayCertificateCache;
        private readonly ITrustedDeviceCertificateCache trustedDeviceCertificateCache;
        private readonly IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier;

        private IDisposable deviceCollectionChangeSubscription;

        public DeviceRemovedService(
            IResettableDeviceConnectionInfoCache resettableDeviceConnectionInfoCache,
            ITrustedGatewayCertificateCache trustedGatewayCertificateCache,
            ITrustedDeviceCertificateCache trustedDeviceCertificateCache,
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier)
        {
            this.resettableDeviceConnectionInfoCache = resettableDeviceConnectionInfoCache;
            this.trustedGatewayCertificateCache = trustedGatewayCertificateCache;
            this.trustedDeviceCertificateCache = trustedDeviceCertificateCache;
            this.deviceCollectionChangeNotifier = deviceCollectionChangeNotifier;
        }

        public void Dispose()
        {
            // The null-conditional call covers Dispose running before Start has created the
            // subscription.
            deviceCollectionChangeSubscription?.Dispose();
        }

        public void Start()
        {
            // Only the Removed action triggers cleanup; Removing and other actions are filtered
            // out. The reset task is passed to FailOnFaulted instead of being awaited, so the
            // subscriber does not wait for the reset to finish.
            deviceCollectionChangeSubscription = deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(n => n.Action == DeviceCollectionChangeAction.Removed)
                .Subscribe(n => ResetHttpsStatusAndRemoveCertificateAsync(n.SerialNumber).FailOnFaulted());
        }

        private System.Threading.Tasks.Task ResetHttpsStatusAndRemoveCertificateAsync(string serialNumber)
        {
            // Both certificate removals run synchronously before the asynchronous HTTP reset
            // starts.
            trustedDeviceCertificateCache.TryRemoveCertificate(serialNumber);
            trustedGatewayCertificateCache.TryRemoveCertificate(serialNumber);
            return resettableDeviceConnectionInfoCache.ResetConnectionInfoToHttpAsync(serialNumber);
        }
    }
}
