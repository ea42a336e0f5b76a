/*
 * Wraps the devices whose NTP update failed, and an empty collection counts as success.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal class NtpOperationResult
    {
        private readonly IEnumerable<Device> devicesWithError;

        public NtpOperationResult(IEnumerable<Device> devicesWithError)
        {
            this.devicesWithError = devicesWithError;
        }

        /// <summary>
        /// Any() runs the stored sequence again on each read, so a lazy query is re-evaluated every
        /// time.
        /// </summary>
        public bool Successful => !devicesWithError.Any();

        public IEnumerable<Device> DevicesWithError => devicesWithError;
    }
}
