/*
 * Holds a read-only summary of NTP usage across cameras, fixed by the constructor since every
 * setter is private.
 */
namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    /// <summary>
    /// Summary across several cameras; only isAllCamerasUsingDefaultNtp is required and the rest default to
    /// false or null.
    /// </summary>
    internal class NtpSettings
    {
        /// <summary>
        /// CustomNtpAddress stays null unless a caller supplies it, so readers must handle null
        /// rather than an empty string.
        /// </summary>
        public NtpSettings(
            bool isAllCamerasUsingDefaultNtp,
            bool isAllCamerasUsingCustomNtp = false,
            bool isAllCamerasUsingSameCustomNtp = false,
            string customNtpAddress = null)
        {
            IsAllCamerasUsingDefaultNtp = isAllCamerasUsingDefaultNtp;
            IsAllCamerasUsingCustomNtp = isAllCamerasUsingCustomNtp;
            IsAllCamerasUsingSameCustomNtp = isAllCamerasUsingSameCustomNtp;
            CustomNtpAddress = customNtpAddress;
        }

        public bool IsAllCamerasUsingDefaultNtp { get; private set; }

        public bool IsAllCamerasUsingCustomNtp { get; private set; }

        public bool IsAllCamerasUsingSameCustomNtp { get; private set; }

        public string CustomNtpAddress { get; private set; }
    }
}
