/*
 * Waits for one crash on one device and passes the crash stream to the dump saver, tagged with the
 * device's firmware version. Each call creates the device from its serial number, looks up the
 * firmware version, then waits on the crash-debug stream until a crash arrives or the token is
 * cancelled. The result is true once a stream was received and the save call finished without
 * throwing. The result is false on any non-fatal exception.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Wrappers.Vapix.CrashDebug;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    internal class CrashService : ICrashService
    {
        private readonly IDeviceFactory deviceFactory;
        private readonly IFirmwareVersionTreasury firmwareVersionTreasury;
        private readonly IDebugClientWrapper debugClientWrapper;
        private readonly IProcessDumpSaver processDumpSaver;

        public CrashService(IDeviceFactory deviceFactory, IFirmwareVersionTreasury firmwareVersionTreasury,
            IDebugClientWrapper debugClientWrapper, IProcessDumpSaver processDumpSaver)
        {
            this.deviceFactory = deviceFactory;
            this.firmwareVersionTreasury = firmwareVersionTreasury;
            this.debugClientWrapper = debugClientWrapper;
            this.processDumpSaver = processDumpSaver;
        }

        public Task<bool> WaitAndSaveAsync(string serialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            return Log.Context(serialNumber, async () =>
            {
                try
                {
                    var device = deviceFactory.Create(serialNumber);

                    Log.Debug($"Retrieving firmware version for on {serialNumber}.");
                    var firmwareVersion = await firmwareVersionTreasury.TryGetFirmwareVersionAsync(serialNumber);
                    // A missing firmware version is replaced with an empty-string version, so the
                    // saver's not-null check passes and a file name can still be built.
                    var firmwareVersionNotNull = firmwareVersion ?? new FirmwareVersion(string.Empty);

                    Log.Info($"Listening for crash on {serialNumber}.");

                    // The call spends most of its time waiting here, and because the token is
                    // passed in, cancelling it ends the wait.
                    using (var stream = await debugClientWrapper.GetCrashDebugStreamAsync(device, ct))
                    {
                        Log.Warn($"Crash occurred on {serialNumber}.");
                        // The saver's bool result is not checked, so the method returns true
                        // whenever the save call does not throw.
                        await processDumpSaver.SaveAsync(serialNumber, firmwareVersionNotNull, stream);
                    }

                    return true;
                }
                catch (Exception exception) when (exception.IsNotFatal())
                {
                    // Exceptions that arrive after cancellation was requested are not logged as
                    // warnings.
                    if (!ct.IsCancellationRequested)
                    {
                        Log.Warn($"Failed to wait for crash dump for {serialNumber}. {exception}.");
                    }
                }
                finally
                {
                    // Runs on every way out of the method: success, failure or cancellation.
                    Log.Info($"Not listening for crash on {serialNumber}.");
                }

                return false;
            });
        }
    }
}
