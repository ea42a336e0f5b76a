using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras.CollectionChanges;

namespace CameraCompanion.Cameras.CameraServiceChanges.Private
{
	/// <summary>
	/// The older camera change interface joined to the camera collection change mediator: its
	/// notifications are the mediator's (Adding has no counterpart and is not passed on), and its
	/// methods publish through the mediator.
	/// </summary>
	[SingleInstance]
	internal class CameraChangedService : ICameraChangedService
	{
		private readonly ICameraCollectionChangePublisher publisher;

		public CameraChangedService(ICameraCollectionChangeNotifier notifier, ICameraCollectionChangePublisher publisher)
		{
			this.publisher = publisher;
			CameraCollectionChanged = notifier.CameraCollectionChanges
				.Where(n => n.Action != CameraCollectionChangeAction.Adding)
				.Select(n => new CameraCollectionChangedNotification(ToChangedAction(n.Action), n.Cameras));
		}

		public IObservable<CameraCollectionChangedNotification> CameraCollectionChanged { get; }

		public void Added(IEnumerable<Camera> cameras) => publisher.NotifyAdded(cameras);

		public void Removing(IEnumerable<Camera> cameras) => publisher.NotifyRemoving(cameras);

		public void Removed(IEnumerable<Camera> cameras) => publisher.NotifyRemoved(cameras);

		public void Changed(IEnumerable<Camera> cameras) => publisher.NotifyUpdated(cameras);

		public void Reordered(IEnumerable<Camera> cameras) => publisher.NotifyReordered(cameras);

		private static CameraCollectionChangedAction ToChangedAction(CameraCollectionChangeAction action)
		{
			switch (action)
			{
				case CameraCollectionChangeAction.Added: return CameraCollectionChangedAction.Added;
				case CameraCollectionChangeAction.Removing: return CameraCollectionChangedAction.Removing;
				case CameraCollectionChangeAction.Removed: return CameraCollectionChangedAction.Removed;
				case CameraCollectionChangeAction.Reordered: return CameraCollectionChangedAction.Reordered;
				default: return CameraCollectionChangedAction.Changed;
			}
		}
	}
}
