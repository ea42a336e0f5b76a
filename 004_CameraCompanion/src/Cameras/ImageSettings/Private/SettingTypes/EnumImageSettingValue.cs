/*
 * Represents one enum option as its raw value plus a display label.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    internal class EnumImageSettingValue
    {
        public EnumImageSettingValue(string value, string niceValue)
        {
            Value = value;
            NiceValue = niceValue;
        }

        public string Value { get; }
        public string NiceValue { get; }

        public static bool operator ==(EnumImageSettingValue left, EnumImageSettingValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EnumImageSettingValue left, EnumImageSettingValue right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Equality and hashing use Value only, so two options with the same raw value but
        /// different labels are equal. A null Value hashes to 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(Value, (obj as EnumImageSettingValue)?.Value);
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }
    }
}
