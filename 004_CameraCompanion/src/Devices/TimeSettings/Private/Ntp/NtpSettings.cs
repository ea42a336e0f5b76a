namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    /// <summary>
    /// Summary across several cameras; only isUsingDefaultNtp is required and the rest default to
    /// false or null.
    /// </summary>
    internal class NtpSettings
    {
        public NtpSettings(
            bool isUsingDefaultNtp,
            bool isUsingCustomNtp = false,
            bool isUsingSameCustomNtp = false,
            string customNtpAddress = null)
        {
            IsAllCamerasUsingDefaultNtp = isUsingDefaultNtp;
            IsAllCamerasUsingCustomNtp = isUsingCustomNtp;
            IsAllCamerasUsingSameCustomNtp = isUsingSameCustomNtp;
            CustomNtpAddress = customNtpAddress;
        }

        public bool IsAllCamerasUsingDefaultNtp { get; private set; }

        public bool IsAllCamerasUsingCustomNtp { get; private set; }

        public bool IsAllCamerasUsingSameCustomNtp { get; private set; }

        public string CustomNtpAddress { get; private set; }
    }
}
