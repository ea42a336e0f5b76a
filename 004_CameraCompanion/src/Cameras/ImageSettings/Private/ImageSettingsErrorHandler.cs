/*
 * Shows an error message box when applying image settings fails, but only while the image settings
 * dialog is open and no such box is already showing. It tracks the dialog state through
 * ImageSettingsDialogState messages on the mediator.
 */
using Axis.Core.DependencyInjection;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using Common.Mediating;
using System;
using System.Windows;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    [SingleInstance]
    internal class ImageSettingsErrorHandler : IImageSettingsErrorHandler
    {
        private readonly IViewService viewService;

        /// <summary>
        /// Treated as open until the first state message arrives.
        /// </summary>
        private bool isImageSettingsDialogOpen = true;

        private bool isShowingErrorMessage = false;

        public ImageSettingsErrorHandler(IViewService viewService, IMediator mediator)
        {
            this.viewService = viewService;
            mediator.DataObservable<ImageSettingsDialogState>().Subscribe(state => isImageSettingsDialogOpen = state.IsOpen);
        }

        public void NotifyError()
        {
            if (isShowingErrorMessage || !isImageSettingsDialogOpen)
            {
                return;
            }

            // Set for the duration of ShowMessageBox, so a NotifyError call that arrives during it
            // returns at once instead of opening a second box.
            isShowingErrorMessage = true;
            viewService.ShowMessageBox(Resources.ImageSettingsErrorHandler_FailedToSetImageSettings, Resources.ImageSettingsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            isShowingErrorMessage = false;
        }
    }
}
