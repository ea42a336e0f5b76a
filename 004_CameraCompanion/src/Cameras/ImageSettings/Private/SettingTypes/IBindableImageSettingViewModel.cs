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
        /// Takes a value passed on from a bound setting without passing it on again.
        /// </summary>
        void SetValueWithNoChangeTracking(object value);
    }
}
