using System.Collections.Generic;
using Axis.Core.Contracts;

namespace CameraCompanion.Cameras
{
	/// <summary>
	/// What ICameraChangedService publishes: the action and the cameras it applied to.
	/// </summary>
	public class CameraCollectionChangedNotification
	{
		public CameraCollectionChangedNotification(CameraCollectionChangedAction action, IEnumerable<Camera> cameras)
		{
			Parameter.RequiresNotNull(cameras, nameof(cameras));
			Action = action;
			Cameras = cameras;
		}

		public CameraCollectionChangedAction Action { get; }

		public IEnumerable<Camera> Cameras { get; }
	}
}
