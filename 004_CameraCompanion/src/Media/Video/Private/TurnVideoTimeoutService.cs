/*
 * Limits high-quality video for cameras that are remote and not using peer-to-peer. Starting a
 * countdown for such a camera creates a per-camera TimeoutRaiser, which raises HighQualityTimeout
 * after the configured timeout and records when it fired. IsHighQualityAllowed returns false only
 * during the three seconds after a camera's raiser fires; at other times, or with no raiser, it
 * returns true. One lock guards the dictionary, and restarting or stopping a camera cancels its
 * previous raiser.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.RemoteAccess.Connection;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView;
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.Media.Video.Private
{
    [SingleInstance]
    internal class TurnVideoTimeoutService : ITurnVideoTimeoutService
    {
        private readonly IPeerToPeerStatusService peerToPeerStatusService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IHighQualityTimeoutSetting highQualityTimeoutSetting;

        private readonly object clockLock = new object();
        /// <summary>
        /// Holds at most one raiser per camera; an entry remains after firing until the camera's
        /// countdown is stopped or restarted.
        /// </summary>
        private readonly Dictionary<CameraId, TimeoutRaiser> timeoutClocks = new Dictionary<CameraId, TimeoutRaiser>();

        public TurnVideoTimeoutService(IPeerToPeerStatusService peerToPeerStatusService, IRemoteAccessInformationService remoteAccessInformationService, IHighQualityTimeoutSetting highQualityTimeoutSetting)
        {
            this.peerToPeerStatusService = peerToPeerStatusService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.highQualityTimeoutSetting = highQualityTimeoutSetting;
        }

        public event EventHandler<HighQualityTimeoutEventArgs> HighQualityTimeout;

        public async Task StartCountdownAsync(Camera camera)
        {
            // Don't apply HQ timeout if we can use peer-to-peer
            if (!await IsRemoteOverTurnServerAsync(camera))
                return;

            // The lock is taken only after the awaited remoteness check, because C# does not allow
            // await inside a lock block.
            lock (clockLock)
                AddOrResetClock(camera.Id);
        }

        public void StopCountdown(CameraId cameraId)
        {
            lock (clockLock)
                RemoveClock(cameraId);
        }

        public bool IsHighQualityAllowed(CameraId cameraId)
        {
            lock (clockLock)
                return !timeoutClocks.ContainsKey(cameraId) || !timeoutClocks[cameraId].IsTimedOut;
        }

        private void AddOrResetClock(CameraId cameraId)
        {
            // Cancelling and removing the previous raiser first keeps an older countdown from
            // firing after a restart.
            RemoveClock(cameraId);
            var raiser = new TimeoutRaiser(cameraId, RaiseTimeout);
            timeoutClocks[cameraId] = raiser;
            // The returned task is not awaited, so the countdown continues after the lock is
            // released; StartAsync creates its token source before its first await, so a later
            // Stop finds something to cancel.
            raiser.StartAsync(highQualityTimeoutSetting.Value.HighQualityTimeout).FailOnFaulted();
        }

        private void RemoveClock(CameraId cameraId)
        {
            if (!timeoutClocks.ContainsKey(cameraId))
                return;

            timeoutClocks[cameraId].Stop();
            timeoutClocks.Remove(cameraId);
        }

        private void RaiseTimeout(CameraId cameraId)
        {
            // Invoked from the raiser after its delay completes, outside clockLock.
            HighQualityTimeout?.Invoke(this, new HighQualityTimeoutEventArgs(cameraId));
        }

        private async Task<bool> IsRemoteOverTurnServerAsync(Camera camera)
        {
            // True only when the camera is remote and peer-to-peer is not in use for its serial
            // number; a local camera short-circuits and skips the peer-to-peer check.
            return await remoteAccessInformationService.IsRemoteAsync(camera) && !peerToPeerStatusService.IsUsingPeerToPeer(new Axis.RemoteAccess.Device.DeviceSerialNumber(camera.SerialNumber));
        }

        private class TimeoutRaiser
        {
            /// <summary>
            /// Length of the window after firing during which IsTimedOut reports true.
            /// </summary>
            private readonly TimeSpan timedOutInterval = TimeSpan.FromSeconds(3);
            private readonly CameraId cameraId;
            private readonly Action<CameraId> raiseTimeout;

            private DateTime timeoutTime = DateTime.MinValue;
            private CancellationTokenSource cts;

            public TimeoutRaiser(CameraId cameraId, Action<CameraId> raiseTimeout)
            {
                this.cameraId = cameraId;
                this.raiseTimeout = raiseTimeout;
            }

            /// <summary>
            /// Before firing, timeoutTime is MinValue and the result is false; if it fired at time
            /// t, the result is true at t+2s and false from t+3s.
            /// </summary>
            public bool IsTimedOut => timeoutTime != DateTime.MinValue && DateTime.Now - timeoutTime < timedOutInterval;

            public async Task StartAsync(TimeSpan timeout)
            {
                try
                {
                    cts = new CancellationTokenSource();
                    await Task.Delay(timeout, cts.Token);

                    // The time is recorded before the event is raised, so handlers that call
                    // IsHighQualityAllowed already see the camera as timed out.
                    timeoutTime = DateTime.Now;
                    raiseTimeout.Invoke(cameraId);
                }
                catch (OperationCanceledException)
                {
                    // Reached when Stop cancels during the delay; no event is raised and
                    // timeoutTime stays at MinValue.
                    Log.Info($"Time out canceled for camera with id: {cameraId}");
                }
                finally
                {
                    // Clearing cts after disposal makes a later Stop do nothing instead of
                    // cancelling a disposed source.
                    cts.Dispose();
                    cts = null;
                }
            }

            public void Stop()
            {
                cts?.Cancel();
            }
        }
    }
}
