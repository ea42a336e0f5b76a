/*
 * Registers an IDisposable to be disposed once the camera with the given id is removed.
 */
using System;

namespace CameraCompanion.Cameras.CameraServiceChanges
{
	public interface IDisposer
	{
		void DisposeWhenCameraIsRemoved(IDisposable disposable, CameraId cameraId);
	}
}
