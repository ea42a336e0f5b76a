/*
 * Pairs one physical device that needs a tilt choice with its serial number and the names of all
 * its channels. The constructor rejects a null device, null names or a blank serial number.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Devices;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection.Private
{
    internal class TiltOrientationDevice
    {
        public TiltOrientationDevice(Device device, string serialNumber, IEnumerable<string> cameraNames)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNull(cameraNames);
            this.Device = device;
            this.SerialNumber = serialNumber;
            this.CameraNames = cameraNames;
        }

        public Device Device { get; }

        public string SerialNumber { get; }

        /// <summary>
        /// Stored exactly as given, so a lazy query passed in is re-run each time it is enumerated.
        /// </summary>
        public IEnumerable<string> CameraNames { get; }
    }
}
