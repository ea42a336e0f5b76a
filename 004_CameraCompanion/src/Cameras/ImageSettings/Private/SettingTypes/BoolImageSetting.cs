/*
 * A setting holding a nullable boolean, together with the device strings that stand for true and
 * false.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.SettingTypes
{
    internal class BoolImageSetting : ImageSetting<bool?>
    {
        public BoolImageSetting(bool isSupported, string parameterPath, bool? value = null,
            string trueValue = null, string falseValue = null)
            : base(isSupported, parameterPath, value)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public string TrueValue { get; }

        public string FalseValue { get; }

        public override string GetStringRepresentation(bool? value)
        {
            // Both null and false map to FalseValue. The strings are null when built without them,
            // as in the unsupported case from EnumToBoolImageSetting.
            return value == true ? TrueValue : FalseValue;
        }
    }
}
