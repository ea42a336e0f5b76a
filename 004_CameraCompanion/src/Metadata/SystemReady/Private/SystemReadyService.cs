/*
 * Waits for a device to become ready, returning true when it is judged ready and false on timeout
 * or cancellation. PritaRo products get a fixed 20-second wait. Other devices get a temporary
 * metadata thread while the service listens on SystemReadyMediator for a ready flag carrying the
 * device's serial number, up to the configured timeout. If the metadata thread cannot be set up,
 * the service falls back to a fixed 20-second wait.
 */
using Axis.Core.Logging;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Metadata.Private;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;

namespace CameraCompanion.Metadata.SystemReady.Private
{
    internal class SystemReadyService : ISystemReadyService
    {
        private readonly ITemporaryMetadataService temporaryMetadataService;
        private readonly ISystemReadyMediator systemReadyMediator;
        private readonly ISystemReadyTimeoutSetting systemReadyTimeoutSetting;
        private readonly IDelayService delayService;
        private readonly TimeSpan timeToWaitForNvrs = TimeSpan.FromSeconds(20);
        private readonly TimeSpan timeToWaitForCamerasWithoutMetadata = TimeSpan.FromSeconds(20);

        public SystemReadyService(ITemporaryMetadataService temporaryMetadataService,
            ISystemReadyMediator systemReadyMediator,
            ISystemReadyTimeoutSetting systemReadyTimeoutSetting, IDelayService delayService)
        {
            this.temporaryMetadataService = temporaryMetadataService;
            this.systemReadyMediator = systemReadyMediator;
            this.systemReadyTimeoutSetting = systemReadyTimeoutSetting;
            this.delayService = delayService;
        }

        public Task<bool> WaitAsync(Device device, ProductType productType, CancellationToken ct)
        {
            return Log.Context(async () =>
            {
                Log.Info($"Waiting for {device}.");
                bool systemReady;
                if (productType == ProductType.PritaRo)
                {
                    systemReady = await WaitForNvrAsync(ct);
                }
                else
                {
                    systemReady = await WaitForCameraAsync(device, ct);
                }

                Log.Info(systemReady ? $"System ready for {device}." : $"Timeout for {device}.");
                return systemReady;
            });
        }

        private async Task<bool> WaitForNvrAsync(CancellationToken ct)
        {
            // Readiness here rests on elapsed time alone: finishing the 20 s delay returns true,
            // while a TaskCanceledException from the delay returns false.
            try
            {
                await this.delayService.WaitAsync(timeToWaitForNvrs, ct);
                return true;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }

        private async Task<bool> WaitForCameraAsync(Device device, CancellationToken ct)
        {
            try
            {
                // The metadata thread stays alive only for the wait and is disposed when this
                // block exits, after the subscription and the token source.
                using (await temporaryMetadataService.CreateMetadataThreadAsync(device))
                {
                    // Whichever comes first completes this: a matching ready notification sets
                    // true, while cancellation or timeout sets false. TrySetResult makes the later
                    // outcome a no-op.
                    TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

                    using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                    {
                        // The linked source fires on the caller's token or on the timeout. If ct
                        // is already cancelled, Register runs the callback at once and the wait
                        // returns false immediately.
                        cts.Token.Register(() => taskCompletionSource.TrySetResult(false));
                        // Example: with a 60 s timeout, a ready notification at 15 s returns true,
                        // while no notification by 60 s returns false.
                        cts.CancelAfter(systemReadyTimeoutSetting.Timeout);
                        // Notifications for other devices and not-ready flags are ignored.
                        using (this.systemReadyMediator.SystemReadyChangedNotification
                            .Where(n => device.SerialNumber == n.SerialNumber && n.IsReady)
                            .Subscribe(n => taskCompletionSource.TrySetResult(true)))
                        {
                            return await taskCompletionSource.Task;
                        }
                    }
                }
            }
            catch (FilterThreadCreationException ex)
            {
                // Without a metadata thread there is no ready event to listen for, so the fixed
                // delay decides the result instead.
                Log.Warn($"Failed to create metadata, waiting {this.timeToWaitForCamerasWithoutMetadata}. {ex}.");
                return await this.WaitForCameraWithoutMetadataAsync(ct);
            }
        }

        private async Task<bool> WaitForCameraWithoutMetadataAsync(CancellationToken ct)
        {
            try
            {
                await this.delayService.WaitAsync(timeToWaitForCamerasWithoutMetadata, ct);
                return true;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }
    }
}
