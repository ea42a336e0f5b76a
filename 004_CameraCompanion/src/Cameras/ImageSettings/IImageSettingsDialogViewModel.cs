using CameraCompanion.Cameras.ImageSettings.Private;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask;
using CameraCompanion.Common.UI.ConsistentDialogs;
using CameraCompanion.Common.UI;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.ViewModes;
using CameraCompanion.Media;
using Common.Extensions;
using Common.Help;
using System.Collections.Generic;
using System.Linq;
using System;

namespace CameraCompanion.Cameras.ImageSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.ImageSettings.Private.ImageSettingsDialogViewModel"/> that its callers use.
    /// </summary>
    internal interface IImageSettingsDialogViewModel
    {
        ImageSettingsVideoControlViewModel ImageSettingsVideoControlViewModel { get; }

        IReadOnlyList<IImageSettingsGroupViewModel> ImageSettingsGroupViewModels { get; }

        PrivacyMaskControlViewModel PrivacyMaskViewModel { get; }
    }
}
