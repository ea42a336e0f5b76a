/*
 * Presents four integer settings, x, y, width and height, as one setting whose value is a
 * MaskPosition. It counts as supported only when all four are, and any missing value starts as 0.
 * Writing goes through GetSettingsCollection, which produces one entry for each underlying
 * parameter path.
 */
using System.Collections.Specialized;
using System.Globalization;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using static System.FormattableString;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.Setting
{
    internal class MaskImageSetting : ImageSetting<MaskPosition>
    {
        private readonly IntegerImageSetting x;
        private readonly IntegerImageSetting y;
        private readonly IntegerImageSetting width;
        private readonly IntegerImageSetting height;

        public MaskImageSetting(IntegerImageSetting x, IntegerImageSetting y, IntegerImageSetting width,
            IntegerImageSetting height) : base(
            x.IsSupported && y.IsSupported && width.IsSupported && height.IsSupported,
            "Not used since we have multiple parameters",
            new MaskPosition(x.Value.GetValueOrDefault(), y.Value.GetValueOrDefault(), width.Value.GetValueOrDefault(),
                height.Value.GetValueOrDefault()))
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Example: a position of 10, 20, 100, 50 yields four entries with those digits under the
        /// x, y, width and height paths. Invariant culture keeps the number format independent of
        /// the user's locale.
        /// </summary>
        public override NameValueCollection GetSettingsCollection(MaskPosition value)
        {
            return new NameValueCollection
            {
                {x.ParameterPath, value.X.ToString(CultureInfo.InvariantCulture)},
                {y.ParameterPath, value.Y.ToString(CultureInfo.InvariantCulture)},
                {width.ParameterPath, value.Width.ToString(CultureInfo.InvariantCulture)},
                {height.ParameterPath, value.Height.ToString(CultureInfo.InvariantCulture)},
            };
        }
    }
}
