/*
 * Carries the NTP address read from an NVR plus two flags about it, storing the constructor
 * arguments as given.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Ntp
{
    internal class NvrNtpConfig
    {
        public NvrNtpConfig(
            bool isUsingDefaultNtp,
            bool isUsingCustomNtp,
            string ntpAddress)
        {
            IsUsingDefaultNtp = isUsingDefaultNtp;
            IsUsingCustomNtp = isUsingCustomNtp;
            NtpAddress = ntpAddress;
        }

        /// <summary>
        /// Derived, not stored: it is true when either flag is set.
        /// </summary>
        public bool IsConfigured => IsUsingCustomNtp || IsUsingDefaultNtp;

        public bool IsUsingDefaultNtp { get; }

        public bool IsUsingCustomNtp { get; }

        public string NtpAddress { get; }
    }
}
