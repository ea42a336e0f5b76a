// Stand-in for the maker's Axis.Vapix firmware upgrade API: uploads a firmware image to a device.
namespace Axis.Vapix.FirmwareUpgrade
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Common.Net;

    public interface IFirmwareUpgradeClient
    {
        Task<bool> StartFirmwareUpgradeAsync(VapixDevice device, Stream firmware, Action<UploadProgress> uploadProgressAction, CancellationToken ct, TimeSpan? timeout = null);

        Task<bool> StartFirmwareUpgradeAsync(VapixDevice device, Stream firmware, CancellationToken ct, TimeSpan? timeout = null);
    }
}
