using System.Collections.Specialized;

namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    /// <summary>
    /// An image setting that can give its current value as name–value pairs ready to send to the
    /// device.
    /// </summary>
    internal interface IBindableImageSettingViewModel
    {
        NameValueCollection GetCurrentSettingCollection();

        /// <summary>
        /// Sets the value without sending it to the camera (puts back a value the camera refused).
        /// </summary>
        void SetValueWithNoChangeTracking(object value);
    }
}
