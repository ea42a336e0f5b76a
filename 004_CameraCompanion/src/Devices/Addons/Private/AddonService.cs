/*
 * Installs an add-on on a device by writing the supplied stream to a temporary file. It picks the
 * remote or the direct install call according to whether the device is reached remotely, waits a
 * caller-given interval and then starts the add-on by id. Vapix failures are logged and turned
 * into a false result, while other exceptions, including cancellation, propagate. The temporary
 * file is deleted on every exit path.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.RemoteAccess.Connection;
using CameraCompanion.Common.Delay;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.Wrappers.Vapix.Addon;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Addons.Private
{
    internal class AddonService:IAddonService
    {
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IAddonClientWrapper addonClientWrapper;
        private readonly IDelayService delayService;

        public AddonService(IRemoteAccessInformationService remoteAccessInformationService, IAddonClientWrapper addonClientWrapper, IDelayService delayService)
        {
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.addonClientWrapper = addonClientWrapper;
            this.delayService = delayService;
        }

        public async Task<bool> InstallAndStartBundledVersionAsync(Device device, string addonId, Stream stream, TimeSpan postOperationWait, CancellationToken ct)
        {
            RequiresNotNull(device);
            RequiresNotNullOrWhiteSpace(addonId);
            RequiresNotNull(stream);
                
            // GetTempFileName creates an empty file on disk, so the finally block must delete it
            // even when the copy or the install fails.
            var fileName = Path.GetTempFileName();

            try
            {                  
                // The write stream is disposed before installing, so the whole add-on is flushed
                // to the file before the install call reads it.
                using (var outputFileStream = File.OpenWrite(fileName))
                    stream.CopyTo(outputFileStream);

                if (await remoteAccessInformationService.IsRemoteAsync(device))
                    await addonClientWrapper.InstallRemoteAsync(device, fileName, ct);
                else
                    await addonClientWrapper.InstallAsync(device, fileName, ct);

                // The wait separates installation from the start request, and a cancelled token
                // here throws before StartAsync is called.
                await delayService.WaitAsync(postOperationWait, ct);
                await addonClientWrapper.StartAsync(device, addonId, ct);
            }
            catch (Axis.Vapix.VapixException ex)
            {
                Log.Warn($"Failed to install {addonId} addon on device: {device}. {ex}");
                return false;
            }
            finally
            {
                File.Delete(fileName);
            }

            // Reached only when no exception was thrown, so a true result means both install and
            // start completed.
            Log.Info($"Successfully installed and started remote {addonId} addon on {device}.");
            return true;
        }
    }
}
