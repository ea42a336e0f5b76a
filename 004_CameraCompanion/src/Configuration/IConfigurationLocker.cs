/*
 * Declares asynchronous locking of one camera or a camera set. Each call returns an IDisposable
 * handle that a using block can scope.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration
{
	internal interface IConfigurationLocker
	{
		Task<IDisposable> LockAsync(IEnumerable<Camera> cameras);
		Task<IDisposable> LockAsync(Camera camera);
	}
}
