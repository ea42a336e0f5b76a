/*
 * Looks up a device's brand information by address, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ProductInfo
{
	public interface IDeviceBrandService
	{
		Task<DeviceBrandInfo> GetBrandInfoAsync(string address, CancellationToken ct);
	}
}
