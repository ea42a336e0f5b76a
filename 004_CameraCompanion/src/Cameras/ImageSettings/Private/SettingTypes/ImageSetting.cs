/*
 * Common base for typed image settings. It holds the value read, whether the setting is supported
 * and its parameter path, and turns a value into a one-entry path-to-string collection.
 */
using System.Collections.Specialized;

namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    internal abstract class ImageSetting<T>
    {
        protected ImageSetting(bool isSupported, string parameterPath, T value)
        {
            Value = value;
            IsSupported = isSupported;
            ParameterPath = parameterPath;
        }

        public T Value { get; }
        public bool IsSupported { get; }
        public string ParameterPath { get; }

        public virtual NameValueCollection GetSettingsCollection(T value)
        {
            return new NameValueCollection
            {
                {ParameterPath, GetStringRepresentation(value)}
            };
        }

        public virtual string GetStringRepresentation(T value)
        {
            // A null int? gives an empty string here, while a null reference value such as a
            // string throws.
            return value.ToString();
        }
    }
}
