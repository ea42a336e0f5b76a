/*
 * A cache whose refresh is forced explicitly, either for several cameras or for one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching.Manual
{
	public interface IManuallyRefreshedCache
	{
		Task ForceRefreshAsync(IEnumerable<Camera> cameras);
		Task ForceRefreshAsync(Camera camera);
	}
}
