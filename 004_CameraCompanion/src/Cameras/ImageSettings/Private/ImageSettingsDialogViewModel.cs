/*
 * Builds the view model behind the image settings dialog for one camera. The constructor creates a
 * high-quality video view for that camera. It builds one group view model from each injected
 * provider, all from the same group parameters, and orders them by their ImageSettingsGroup value.
 * The privacy mask group is then picked out of that list, so the view can reach it directly
 * besides the ordered groups.
 */
using CameraCompanion.Common.UI;
using CameraCompanion.Common.UI.ConsistentDialogs;
using CameraCompanion.Media;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.ViewModes;
using Common.Help;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ImageSettingsDialogViewModel : ConsistentDialogViewModelBase, IImageSettingsDialogViewModel
    {
        public ImageSettingsDialogViewModel(
            Camera camera,
            ImageSettingsGroupParameters imageSettingsGroupParameters,
            IHelpService helpService,
            IImageSettingsDialogSettings dialogSettings,
            Func<VideoControlViewModelParameters, ImageSettingsVideoControlViewModel> videoProvider,
            IEnumerable<Func<ImageSettingsGroupParameters, IImageSettingsGroupViewModel>> providers,
            IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder)
        : base(dialogSettings, helpService, HelpId.Cameras_ImageSettings)
        {
            // The video area is keyed by a global identifier derived from the camera id.
            var identifier = viewModeAreaIdentityBuilder.ToGlobalIdentifier(camera.Id);
            const bool isProvisionalVideo = false;
            ImageSettingsVideoControlViewModel = videoProvider.Invoke(
                new VideoControlViewModelParameters(
                    camera,
                    StreamProfileQuality.High,
                    identifier,
                    false,
                    false,
                    false,
                    false,
                    isProvisionalVideo));

            ImageSettingsGroupViewModels = providers
                .Select(provider => provider(imageSettingsGroupParameters))
                .OrderBy(viewModel => viewModel.ImageSettingsGroup)
                .ToReadOnlyList();

            // First throws InvalidOperationException when no provider yields a
            // PrivacyMaskControlViewModel, so such a provider must be among those injected.
            PrivacyMaskViewModel = ImageSettingsGroupViewModels.OfType<PrivacyMaskControlViewModel>().First();
        }

        public ImageSettingsVideoControlViewModel ImageSettingsVideoControlViewModel { get; }

        public IReadOnlyList<IImageSettingsGroupViewModel> ImageSettingsGroupViewModels { get; }

        public PrivacyMaskControlViewModel PrivacyMaskViewModel { get; }
    }
}
