namespace CameraCompanion.Properties
{
    /// <summary>
    /// Strings of the device dialogs (Devices/Https, Devices/FactoryDefault, Devices/Notifications), which the generated class lacks.
    /// </summary>
    public partial class Resources
    {
        public static string Button_Ok => ResourceManager.GetString("Button_Ok", resourceCulture);

        public static string DeviceCertificate_IssuedBy => ResourceManager.GetString("DeviceCertificate_IssuedBy", resourceCulture);

        public static string DeviceCertificate_IssuedTo => ResourceManager.GetString("DeviceCertificate_IssuedTo", resourceCulture);

        public static string DeviceCertificate_ValidFrom => ResourceManager.GetString("DeviceCertificate_ValidFrom", resourceCulture);

        public static string DeviceCertificate_ValidTo => ResourceManager.GetString("DeviceCertificate_ValidTo", resourceCulture);

        public static string DeviceFactoryDefault_Description => ResourceManager.GetString("DeviceFactoryDefault_Description", resourceCulture);

        public static string DeviceHttpsCredentials_Text_TrustedCertificates => ResourceManager.GetString("DeviceHttpsCredentials_Text_TrustedCertificates", resourceCulture);

        public static string NotificationDialogProgress_ErrorMessage => ResourceManager.GetString("NotificationDialogProgress_ErrorMessage", resourceCulture);

        public static string NotificationDialogProgress_Loading_Text => ResourceManager.GetString("NotificationDialogProgress_Loading_Text", resourceCulture);

        public static string NotificationDialogProgress_Title => ResourceManager.GetString("NotificationDialogProgress_Title", resourceCulture);

        public static string NotificationDialog_ErrorDialog_Title => ResourceManager.GetString("NotificationDialog_ErrorDialog_Title", resourceCulture);
    }
}
