/*
 * Immutable result of parsing the privacy mask group: the reference resolution, colour setting,
 * parsed mask windows, maximum window count and support flag. The constructor rejects null
 * arguments and a maximum below 1.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Axis.Core.Contracts;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal class PrivacyMaskSettings
    {
        public PrivacyMaskSettings(Resolution referenceResolution, EnumImageSetting color, IReadOnlyList<MaskWindowSettings> maskWindows, int maxNumberOfMaskWindows, bool isSupported)
        {
            Parameter.RequiresNotNull(referenceResolution);
            Parameter.RequiresNotNull(color);
            Parameter.RequiresNotNull(maskWindows);
            // Requiring at least 1 means an empty list always leaves room for one more window in
            // the view model.
            Parameter.Requires(maxNumberOfMaskWindows > 0);

            ReferenceResolution = referenceResolution;
            Color = color;
            MaskWindows = maskWindows;
            MaxNumberOfMaskWindows = maxNumberOfMaskWindows;
            IsSupported = isSupported;
        }

        public Resolution ReferenceResolution { get; }

        public EnumImageSetting Color { get; }

        /// <summary>
        /// The view model copies these into its own collection, so later adds and deletes do not
        /// change this list.
        /// </summary>
        public IReadOnlyList<MaskWindowSettings> MaskWindows { get; }

        public int MaxNumberOfMaskWindows { get; }

        public bool IsSupported { get; }
    }
}
