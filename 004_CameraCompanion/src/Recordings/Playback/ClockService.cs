using System;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Recordings.Playback
{
	/// <summary>
	/// The playback clock: one position shared by the main video, the camera strip and the
	/// timeline. A seek (MoveToPosition) is announced as a tick that is no continuation, and the
	/// video's own position reports (UpdateTick) are ignored from then on until the video says it
	/// plays again (StartAcceptTickUpdates), so a report from before the seek cannot pull the clock
	/// back.
	/// </summary>
	[SingleInstance]
	internal class ClockService : IClockService
	{
		private readonly object syncRoot = new object();
		private DateTime position;
		private bool acceptTickUpdates;

		public event EventHandler<TickEventArgs> Tick;

		public DateTime Position
		{
			get
			{
				lock (syncRoot)
				{
					return position;
				}
			}
		}

		public void MoveToPosition(DateTime newPosition)
		{
			lock (syncRoot)
			{
				acceptTickUpdates = false;
				position = newPosition;
			}

			Log.Debug("Clock moved to {0:yyyy-MM-dd HH:mm:ss.fff}", newPosition);
			Tick?.Invoke(this, new TickEventArgs(newPosition, false));
		}

		public void UpdateTick(DateTime updatedPosition)
		{
			lock (syncRoot)
			{
				if (!acceptTickUpdates)
				{
					return;
				}

				position = updatedPosition;
			}

			Tick?.Invoke(this, new TickEventArgs(updatedPosition, true));
		}

		public void StartAcceptTickUpdates()
		{
			lock (syncRoot)
			{
				acceptTickUpdates = true;
			}
		}
	}
}
