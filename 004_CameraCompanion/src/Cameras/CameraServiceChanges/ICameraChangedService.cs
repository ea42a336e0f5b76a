/*
 * Publishes camera collection changes as an observable stream of notifications. Callers report
 * each kind of change through its own method, and the enum declared below lists the same five
 * actions.
 */
using System;
using System.Collections.Generic;

namespace CameraCompanion.Cameras.CameraServiceChanges
{
	public interface ICameraChangedService
	{
		IObservable<CameraCollectionChangedNotification> CameraCollectionChanged { get; }
		void Added(IEnumerable<Camera> cameras);
		void Removing(IEnumerable<Camera> cameras);
		void Removed(IEnumerable<Camera> cameras);
		void Changed(IEnumerable<Camera> cameras);
		void Reordered(IEnumerable<Camera> cameras);
	}
}

namespace CameraCompanion.Cameras
{
	public enum CameraCollectionChangedAction
	{
		Added,
		Removing,
		Removed,
		Reordered,
		Changed
	}
}
