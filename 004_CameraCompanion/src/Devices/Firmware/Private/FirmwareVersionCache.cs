/*
 * Caches each device's firmware version by serial number and relies on the base parameter cache
 * and FirmwareVersionParser to fetch and parse it. The default value it supplies is a version
 * built from an empty string.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
	using System.Threading.Tasks;
	using Axis.Core.DependencyInjection;
	using Axis.Web.FirmwareLegacy;
	using CameraCompanion.Configuration.Caching;
	using CameraCompanion.Common.Service.Cache;

	[SingleInstance]
	internal class FirmwareVersionCache : DeviceParameterCacheBase<FirmwareVersion>, IFirmwareVersionCache
	{
		public FirmwareVersionCache(FirmwareVersionParser paramParser, ITaskCache<string, FirmwareVersion> taskCache)
			: base(paramParser, taskCache)
		{
		}

		public Task<FirmwareVersion> GetFirmwareVersionAsync(string serialNumber)
		{
			return GetCachedValueAsync(serialNumber);
		}


		protected override FirmwareVersion GetDefaultValue()
		{
			return new FirmwareVersion(string.Empty);
		}
	}
}
