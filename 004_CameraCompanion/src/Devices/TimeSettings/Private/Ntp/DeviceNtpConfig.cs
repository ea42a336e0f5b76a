/*
 * Holds one device's NTP state: whether it uses the default server, whether it uses a custom
 * server, and the custom address.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal class DeviceNtpConfig
    {
        public DeviceNtpConfig(bool isUsingDefaultNtp, bool isUsingCustomNtp, string customNtpAddress)
        {
            IsUsingDefaultNtp = isUsingDefaultNtp;
            IsUsingCustomNtp = isUsingCustomNtp;
            CustomNtpAddress = customNtpAddress;
        }

        /// <summary>
        /// Shortcut for the default-server case. The requirement admits only true, and the custom
        /// flag and address are cleared.
        /// </summary>
        public DeviceNtpConfig(bool isUsingDefaultNtp)
            : this(isUsingDefaultNtp, false, string.Empty)
        {
            Parameter.Requires(isUsingDefaultNtp);
        }

        /// <summary>
        /// False when neither flag is set, and NtpService drops such configs before merging.
        /// </summary>
        public bool IsConfigured => IsUsingCustomNtp || IsUsingDefaultNtp;

        public bool IsUsingDefaultNtp { get; private set; }

        public bool IsUsingCustomNtp { get; private set; }

        public string CustomNtpAddress { get; private set; }
    }
}
