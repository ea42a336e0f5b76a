/*
 * Limits how long a remote camera reached through a TURN relay rather than peer-to-peer may use
 * high quality video. StartCountdown starts or restarts a per-camera clock under clockLock. When
 * the clock's delay from the timeout setting ends, it records the time and raises
 * HighQualityTimeout for that camera. IsHighQualityAllowed returns false only during a short
 * window right after expiry. StopCountdown cancels the clock and drops it.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.RemoteAccess.Connection;
using Axis.RemoteAccess.Device;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Private
{
	[SingleInstance]
	internal class TurnVideoTimeoutService : ITurnVideoTimeoutService
	{
		private readonly object clockLock = new object();
		private readonly Dictionary<CameraId, TimeoutRaiser> timeoutClocks = new Dictionary<CameraId, TimeoutRaiser>();
		private readonly IPeerToPeerStatusService peerToPeerStatusService;
		private readonly IRemoteAccessInformationService remoteAccessInformationService;
		private readonly IHighQualityTimeoutSetting highQualityTimeoutSetting;

        public event EventHandler<HighQualityTimeoutEventArgs> HighQualityTimeout;

        public TurnVideoTimeoutService(IPeerToPeerStatusService peerToPeerStatusService,
			IRemoteAccessInformationService remoteAccessInformationService,
			IHighQualityTimeoutSetting highQualityTimeoutSetting)
		{
			this.peerToPeerStatusService = peerToPeerStatusService;
			this.remoteAccessInformationService = remoteAccessInformationService;
			this.highQualityTimeoutSetting = highQualityTimeoutSetting;
		}

		public void StartCountdown(Camera camera)
		{
			// Local cameras and peer-to-peer connections get no clock, so high quality stays
			// allowed for them.
			if (!IsRemoteOverTurnServer(camera))
			{
				return;
			}

			lock (clockLock)
			{
				AddOrResetClock(camera.Id);
			}
		}

		public void StopCountdown(CameraId cameraId)
		{
			lock (clockLock)
			{
				RemoveClock(cameraId);
			}
		}

		public bool IsHighQualityAllowed(CameraId cameraId)
		{
			lock (clockLock)
			{
				// A camera with no clock is allowed; a camera with a clock is refused only during
				// the three-second window after expiry.
				return !timeoutClocks.ContainsKey(cameraId) || !timeoutClocks[cameraId].IsTimedOut;
			}
		}
		private void AddOrResetClock(CameraId cameraId)
		{
			// Cancelling any existing clock first means repeated starts restart the countdown
			// instead of stacking timers.
			RemoveClock(cameraId);
			
			var clock = new TimeoutRaiser(cameraId, RaiseTimeout);
			timeoutClocks[cameraId] = clock;
			// StartAsync runs in the background, and the entry is already stored before its delay
			// can end; the event is raised later, outside clockLock.
			clock.StartAsync(highQualityTimeoutSetting.Value.HighQualityTimeout).FailOnFaulted();
		}

		private void RemoveClock(CameraId cameraId)
		{
			if (timeoutClocks.ContainsKey(cameraId))
			{
				timeoutClocks[cameraId].Stop();
				timeoutClocks.Remove(cameraId);
			}
		}		
		
		private void RaiseTimeout(CameraId cameraId)
		{
			HighQualityTimeout?.Invoke(this, new HighQualityTimeoutEventArgs(cameraId));
		}

		private bool IsRemoteOverTurnServer(Camera camera)
		{
            return remoteAccessInformationService.IsRemote(camera) &&
				   !peerToPeerStatusService.IsUsingPeerToPeer(new DeviceSerialNumber(camera.SerialNumber));
        }

        private class TimeoutRaiser
		{
			private readonly CameraId cameraId;
			private readonly Action<CameraId> raiseTimeout;
			private CancellationTokenSource cts;
			/// <summary>
			/// If the delay ended at time T, IsTimedOut is true from T until T plus three seconds,
			/// then false again while the clock stays registered.
			/// </summary>
			private readonly TimeSpan timedOutInterval = TimeSpan.FromSeconds(3);
			private DateTime timeoutTime = DateTime.MinValue;

			public TimeoutRaiser(CameraId cameraId, Action<CameraId> raiseTimeout)
			{
				this.cameraId = cameraId;
				this.raiseTimeout = raiseTimeout;
			}

			/// <summary>
			/// DateTime.MinValue marks a clock that has not expired yet.
			/// </summary>
			public bool IsTimedOut => timeoutTime != DateTime.MinValue && (DateTime.Now - timeoutTime) < timedOutInterval;

			public async Task StartAsync(TimeSpan timeout)
			{
				try
				{
					cts = new CancellationTokenSource();
					await Task.Delay(timeout, cts.Token);
					// The timestamp is set before raising the event, so handlers that call
					// IsHighQualityAllowed already see the timeout.
					timeoutTime = DateTime.Now;
					raiseTimeout(cameraId);
				}
				catch (OperationCanceledException)
				{
					Log.Info("Time out canceled for camera with id: {0}", cameraId);
				}
				finally
				{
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
