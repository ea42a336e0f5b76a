/*
 * Adds and removes privacy mask window parameter groups on the currently selected camera through
 * the param client wrapper. Both operations resolve the selected camera and take the image index
 * from its video source index. They then build group paths of the form
 * Image.I{image}.Overlay.MaskWindows[.M{mask}] and return true on success. They return false,
 * without any device call, when no camera is selected or the camera cannot be found. They also
 * return false after logging and showing a warning box when the device call throws a
 * VapixException. The view model uses that result to undo its local change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Configuration;
using CameraCompanion.Properties;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.UI.Mvvm;
using Axis.Vapix;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal class PrivacyMaskService : IPrivacyMaskService
    {
        /// <summary>
        /// Template name passed to the add call along with the new group's parameters.
        /// </summary>
        private const string MaskWindowsTemplate = "0_maskwindows";
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly ICameraSelectionService cameraSelectionService;
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;

        public PrivacyMaskService(
            IParamClientWrapper paramClientWrapper,
            ICameraSelectionService cameraSelectionService,
            ICameraService cameraService,
            IViewService viewService)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.cameraSelectionService = cameraSelectionService;
            this.cameraService = cameraService;
            this.viewService = viewService;
        }

        /// <summary>
        /// Because of params, one method serves both deleting a single window and deleting all
        /// windows. Each mask index becomes its own group path, and all of them are removed in one
        /// request.
        /// </summary>
        public async Task<bool> DeleteMaskWindowsAsync(params MaskIndex[] maskIndexes)
        {
            CameraId selectedCameraId = cameraSelectionService.SelectedCamera;

            // The no-camera case shows no message, unlike the device failure below.
            if (selectedCameraId == CameraId.None || !cameraService.TryGetCamera(selectedCameraId, out Camera camera))
                return false;

            var imageIndex = (ImageIndex)camera.VideoSourceIndex;
            IList<string> parametersToRemove = maskIndexes.Select(index => GetMaskWindowGroupPath(imageIndex, index)).ToList();

            try
            {
                await paramClientWrapper.RemoveParametersAsync(camera.Device, parametersToRemove, System.Threading.CancellationToken.None);
                return true;
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to remove privacy mask windows. {ex}");
                viewService.ShowMessageBox(Resources.FailedToRemovePrivacyMaskWindows, Resources.ImageSettings_PrivacyMask, button: MessageBoxButton.OK, icon: MessageBoxImage.Warning);
                return false;
            }
        }

        public async Task<bool> AddMaskWindowAsync(MaskWindowSettings maskWindowSettings)
        {
            // A null argument throws instead of returning false.
            Parameter.RequiresNotNull(maskWindowSettings);

            CameraId selectedCameraId = cameraSelectionService.SelectedCamera;

            if (selectedCameraId == CameraId.None || !cameraService.TryGetCamera(selectedCameraId, out Camera camera))
                return false;

            var imageIndex = (ImageIndex)camera.VideoSourceIndex;
            NameValueCollection parameters = CreateAddMaskWindowParameters(imageIndex, maskWindowSettings);

            try
            {
                // The parameters go under the MaskWindows group of the image, not under an
                // M-numbered path.
                await paramClientWrapper.AddParametersAsync(camera.Device, GetMaskWindowGroupPath(imageIndex), MaskWindowsTemplate, parameters, System.Threading.CancellationToken.None);
                return true;
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to add privacy mask window, {ex}");
                viewService.ShowMessageBox(Resources.FailedToAddPrivacyMaskWindow, Resources.ImageSettings_PrivacyMask, button: MessageBoxButton.OK, icon: MessageBoxImage.Warning);
                return false;
            }
        }

        private static string GetMaskWindowGroupPath(ImageIndex imageIndex, MaskIndex maskIndex)
            => $"{GetMaskWindowGroupPath(imageIndex)}{FormattableString.Invariant($".M{maskIndex}")}";

        private static string GetMaskWindowGroupPath(ImageIndex imageIndex)
            => FormattableString.Invariant($"Image.I{imageIndex}.Overlay.MaskWindows");

        /// <summary>
        /// Builds the name to value pairs for a new window. Keys use MaskWindows.M with no mask
        /// number, so the mask index in the settings is not sent.
        /// </summary>
        private static NameValueCollection CreateAddMaskWindowParameters(ImageIndex imageIndex, MaskWindowSettings maskWindowSettings)
        {
            var name = maskWindowSettings.Name.Value;
            // The enabled flag is converted by the setting itself, not by ToString.
            var isEnabled = maskWindowSettings.IsEnabled.GetStringRepresentation(maskWindowSettings.IsEnabled.Value);
            // Invariant culture keeps the decimal separator fixed whatever the user's locale. A
            // null value gives a null entry through the null-conditional call.
            string positionX = maskWindowSettings.PositionX.Value?.ToString(CultureInfo.InvariantCulture);
            string positionY = maskWindowSettings.PositionY.Value?.ToString(CultureInfo.InvariantCulture);
            string width = maskWindowSettings.Width.Value?.ToString(CultureInfo.InvariantCulture);
            string height = maskWindowSettings.Height.Value?.ToString(CultureInfo.InvariantCulture);

            return new NameValueCollection
            {
                {FormattableString.Invariant($"Image.I{imageIndex}.Overlay.MaskWindows.M.Name"), name },
                {FormattableString.Invariant($"Image.I{imageIndex}.Overlay.MaskWindows.M.Enabled"), isEnabled },
                {FormattableString.Invariant($"Image.I{imageIndex}.Overlay.MaskWindows.M.XPos"), positionX },
                {FormattableString.Invariant($"Image.I{imageIndex}.Overlay.MaskWindows.M.YPos"), positionY },
                {FormattableString.Invariant($"Image.I{imageIndex}.Overlay.MaskWindows.M.Width"), width },
                {FormattableString.Invariant($"Image.I{imageIndex}.Overlay.MaskWindows.M.Height"), height },
            };
        }
    }
}
