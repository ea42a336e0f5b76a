/*
 * Refreshes cached data for cameras, either normally or forced. The forced variant also accepts a
 * whole Device instead of cameras.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Caching
{
	public interface ICacheService
	{
		Task RefreshCachesAsync(IEnumerable<Camera> cameras);
		Task RefreshCachesAsync(Camera camera);

		Task ForceRefreshAllAsync(IEnumerable<Camera> cameras);
		Task ForceRefreshAllAsync(Device device);
	}
}
