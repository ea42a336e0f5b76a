// Stand-in for the maker's Axis.Vapix firmware upgrade API: the simulated device (admin rights
// needed) takes the image when its header names the device's hardware id, takes the version from
// the header's JFFSID ("[id-<part>-]<version>[-<build>]") and restarts; other images are refused.
namespace Axis.Vapix.FirmwareUpgrade
{
    using System;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Common.Net;
    using Axis.Vapix.Simulation;

    public class FirmwareUpgradeClient : IFirmwareUpgradeClient
    {
        private static readonly Regex Jffsid = new Regex("JFFSID=\"(id-[^\"-]*-)?(?<version>[0-9]+([.][0-9]+)+)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public Task<bool> StartFirmwareUpgradeAsync(VapixDevice device, Stream firmware, CancellationToken ct, TimeSpan? timeout = null)
        {
            return StartFirmwareUpgradeAsync(device, firmware, null, ct, timeout);
        }

        public async Task<bool> StartFirmwareUpgradeAsync(VapixDevice device, Stream firmware, Action<UploadProgress> uploadProgressAction, CancellationToken ct, TimeSpan? timeout = null)
        {
            var simulatedDevice = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var image = new MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = await firmware.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
            {
                image.Write(buffer, 0, read);
                uploadProgressAction?.Invoke(new UploadProgress(image.Length, firmware.CanSeek ? firmware.Length : image.Length));
            }

            var text = Encoding.ASCII.GetString(image.ToArray());
            var match = Jffsid.Match(text);
            if (!match.Success || string.IsNullOrEmpty(simulatedDevice.HardwareId) || text.IndexOf(simulatedDevice.HardwareId, StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }

            simulatedDevice.Firmware = match.Groups["version"].Value;
            simulatedDevice.SetParameter("Properties.Firmware.Version", simulatedDevice.Firmware);
            simulatedDevice.Restart();
            return true;
        }
    }
}
