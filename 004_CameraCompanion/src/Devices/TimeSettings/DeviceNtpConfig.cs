/*
 * Holds a device's NTP settings: whether the default server, a custom server, or neither is used.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.TimeSettings
{
    public class DeviceNtpConfig
    {
        public DeviceNtpConfig(bool isUsingDefaultNtp, bool isUsingCustomNtp, string customNtpAddress)
        {
            IsUsingDefaultNtp = isUsingDefaultNtp;
            IsUsingCustomNtp = isUsingCustomNtp;
            CustomNtpAddress = customNtpAddress;
        }

        /// <summary>
        /// For the default-NTP case only: the argument must be true, and the custom flag and
        /// address are set to false and empty.
        /// </summary>
        public DeviceNtpConfig(bool isUsingDefaultNtp)
            : this(isUsingDefaultNtp, isUsingCustomNtp: false, customNtpAddress: string.Empty)
        {
            Parameter.Requires(isUsingDefaultNtp);
        }

        public bool IsConfigured => IsUsingCustomNtp || IsUsingDefaultNtp;
        public bool IsUsingDefaultNtp { get; }
        public bool IsUsingCustomNtp { get; }
        public string CustomNtpAddress { get; }
    }
}
