/*
 * Tracks the playback position and the current recording clip for the selected camera. It follows
 * clock ticks and scheduled clips from the injected services; while previewing, position changes
 * stay local and are announced directly, and ending preview asks the clock to move to the
 * previewed position.
 */
using System;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Recordings.Playback.Scheduling;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Recordings.Playback
{
	[SingleInstance]
	public class TimelineService : ITimelineService
	{
		private readonly IClockService clockService;
		private readonly IPlaybackService playbackService;

		private DateTime position;
		private bool isPreviewing;


		public TimelineService(IClockService clockService, IPlaybackService playbackService)
		{
			RequiresNotNull(clockService);
			RequiresNotNull(playbackService);

			this.clockService = clockService;
			this.playbackService = playbackService;

			clockService.Tick += ClockServiceTick;
			playbackService.ScheduleTriggered += ScheduleTriggered;
		}


		public event EventHandler<TickEventArgs> Tick;


		public DateTime Position
		{
			get => position;
			set
			{
				if (position != value)
				{
					if (IsPreviewing)
					{
						position = value;
						OnTick(new TickEventArgs(value, false));
					}
					else
						clockService.MoveToPosition(value);
				}
			}
		}

		public bool IsPreviewing
		{
			get => isPreviewing;
			set
			{
				if (isPreviewing != value)
				{
					isPreviewing = value;
					if (!value)
					{
						Log.Info("Move position to {0:yyyy-MM-dd HH:mm:ss.fffffff}", position);
						clockService.MoveToPosition(position);
					}
				}
			}
		}

		public RecordingClip RecordingClip { get; private set; }


		protected virtual void OnTick(TickEventArgs e)
		{
			RaiseEvent(Tick, e);
		}

		private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
		{
			if (handler != null)
				handler(this, e);
		}


		private void ClockServiceTick(object sender, TickEventArgs e)
		{
			// Clock ticks are ignored while previewing so they cannot overwrite the previewed
			// position.
			if (!isPreviewing)
			{
				position = e.Position;
				OnTick(e);
			}
		}

		private void ScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
		{
			var selectedCamera = playbackService.SelectedCamera;
			// Clips scheduled for other cameras, or arriving when no camera is selected, are
			// ignored.
			if (selectedCamera != null && e.CameraId == selectedCamera.Id)
			{
				RecordingClip = e.RecordingClip;
			}
		}
	}
}
