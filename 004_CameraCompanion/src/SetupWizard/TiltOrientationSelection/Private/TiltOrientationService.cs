/*
 * Finds the devices whose tilt orientation still needs to be set. It queries two parameters once
 * per distinct serial number, all in parallel, and keeps the devices that report the orientation
 * as not set and also have a non-blank dewarp value. Results go into a concurrent bag because the
 * queries finish concurrently. They are then mapped to TiltOrientationDevice entries that list
 * every channel name. A device whose query fails with VapixException is logged and left out, as if
 * it were set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Extensions;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection.Private
{
    internal class TiltOrientationService : ITiltOrientationService
    {
        /// <summary>
        /// Both parameters are fetched in one request per device. The check below indexes the
        /// result by these same names.
        /// </summary>
        private static readonly ReadOnlyCollection<string> GetParameters = new ReadOnlyCollection<string>(new List<string>
        {
            Axis.Vapix.Parameters.System.CameraOrientationSet,
            Axis.Vapix.Parameters.Properties.Image.Dewarp
        });

        /// <summary>
        /// The comparison is exact and case-sensitive, so any other value counts as set.
        /// </summary>
        private const string No = "no";
        private readonly IParamClientWrapper paramClientWrapper;

        public TiltOrientationService(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task<IEnumerable<TiltOrientationDevice>> GetUnsetDevicesAsync(
            IEnumerable<WizardCamera> cameras,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras);

            Log.Info("Checking tilt orientation");

            var unsetDevices = new ConcurrentBag<WizardCamera>();

            // Multi-camera devices enumerate the same SerialNumber once per channel.
            // Dedupe by serial so we GetParametersAsync once per device.
            await Task.WhenAll(cameras.Distinct((c1, c2) => c1.SerialNumber == c2.SerialNumber)
                    .Select(device => AddIfUnSetAsync(device, unsetDevices, ct)).ToList())
                .ConfigureAwait(true);

            Log.Info("Done checking tilt orientation");

            // The mapping is lazy and reruns on every enumeration. Bag order is not guaranteed to
            // match the input order.
            return unsetDevices.Select(device => ToTiltOrientationDevice(device, cameras));
        }

        /// <summary>
        /// Translates a serial-keyed result back to the UI's per-channel
        /// <see cref="TiltOrientationDevice"/>: one entry per serial, listing every
        /// <see cref="WizardCamera"/> (channel) with that serial in <c>CameraNames</c>.
        /// </summary>
        private static TiltOrientationDevice ToTiltOrientationDevice(WizardCamera device, IEnumerable<WizardCamera> allCameras)
        {
            var cameraNames = allCameras.Where(c => c.SerialNumber == device.SerialNumber).Select(c => c.Name);
            return new TiltOrientationDevice(device, device.SerialNumber, cameraNames);
        }

        private async Task AddIfUnSetAsync(WizardCamera device, ConcurrentBag<WizardCamera> unsetDevices, CancellationToken ct)
        {
            try
            {
                var parameters = await this.paramClientWrapper.GetParametersAsync(
                        device,
                        GetParameters,
                        ct)
                    .ConfigureAwait(true);

                // Example: an orientation value of "no" together with a non-empty dewarp value
                // adds the device. Either "yes" or a blank dewarp value skips it.
                if (parameters[Axis.Vapix.Parameters.System.CameraOrientationSet] == No
                    && !string.IsNullOrWhiteSpace(parameters[Axis.Vapix.Parameters.Properties.Image.Dewarp]))
                {
                    unsetDevices.Add(device);
                }
            }
            catch (Axis.Vapix.VapixException e)
            {
                // Only VapixException is swallowed here; cancellation and any other exception
                // fault the WhenAll and reach the caller.
                Log.Info("Unable to get tilt orientation {0}", e);
            }
        }
    }
}
