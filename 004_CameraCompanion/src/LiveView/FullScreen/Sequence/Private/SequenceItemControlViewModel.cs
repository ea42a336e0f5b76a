/*
 * Backs one tile of the full-screen sequence: it keeps the camera and commands from its
 * SequenceItemParameters and, when loaded, builds the video control view model for that camera
 * through the injected factory. The video control exists only after OnLoaded, and never for an
 * EmptyCamera, so StartStreaming and stretch changes before then reach no video. Stretching is
 * stored as this item's own flag and also pushed to the video control, except for corridor or
 * panorama resolutions. Opening the context menu stops the cursor-hide timer and closing it starts
 * it again.
 */
using System;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.ViewModes;
using CameraCompanion.Properties;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    internal class SequenceItemControlViewModel : ViewModelBase, ISequenceItemControlViewModel
    {
        private readonly SequenceItemParameters parameters;
        private readonly IMouseCursorHandler mouseCursorHandler;
        private readonly Func<VideoControlViewModelParameters, IMainVideoControlViewModel> sequenceCameraControlProvider;
        private readonly ICameraService cameraService;
        private readonly IVideoStretchSetting videoStretchSetting;
        private readonly IResolutionFormatLookup resolutionFormat;
        private readonly IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder;
        private readonly Camera selectedCamera;

        public SequenceItemControlViewModel(SequenceItemParameters parameters, IMouseCursorHandler mouseCursorHandler, Func<VideoControlViewModelParameters, IMainVideoControlViewModel> cameraControlProvider, ICameraService cameraService, IVideoStretchSetting videoStretchSetting, IResolutionFormatLookup resolutionFormat, IOverlayViewModel overlayViewModel, IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder, ToggleOverlayCommand toggleOverlayCommand)
        {
            Parameter.RequiresNotNull(parameters);

            this.parameters = parameters;
            this.mouseCursorHandler = mouseCursorHandler;
            sequenceCameraControlProvider = cameraControlProvider;
            this.cameraService = cameraService;
            this.videoStretchSetting = videoStretchSetting;
            this.resolutionFormat = resolutionFormat;
            this.viewModeAreaIdentityBuilder = viewModeAreaIdentityBuilder;

            SequenceWindowCommands = parameters.Commands;
            selectedCamera = parameters.Camera;

            OverlayViewModel = overlayViewModel;
            ToggleOverlayCommand = toggleOverlayCommand;
        }

        public IOverlayViewModel OverlayViewModel { get => Get(); private set => Set(value); }

        /// <summary>
        /// Shows or hides the camera name over the video (the stored overlay setting).
        /// </summary>
        public System.Windows.Input.ICommand ToggleOverlayCommand { get; }

        /// <summary>
        /// Counts every camera known to the camera service, not only the ones in this sequence.
        /// </summary>
        public int CameraCount => cameraService.Cameras.Count;

        public CameraId CameraId => selectedCamera.Id;

        public string CameraName => selectedCamera.Name;

        public IMainVideoControlViewModel VideoControlViewModel { get => Get(); private set => Set(value); }

        /// <summary>
        /// The cursor timer is updated on every assignment, before the value is stored, even when
        /// the same value is assigned again.
        /// </summary>
        public bool IsContextMenuOpen { get => Get(); set { UpdateMouseCursorState(value); Set(value); } }

        public SequenceWindowCommands SequenceWindowCommands { get; }

        public bool IsStretchingVideo 
        {
            get => Get();
            set 
            { 
                if (VideoControlViewModel != null)
                {
                    // Corridor or panorama resolutions are never stretched, even when value is
                    // true; Set below still stores the requested value, so the getter reports what
                    // was asked for, not what the video received.
                    VideoControlViewModel.IsStretchingVideo = !resolutionFormat.IsCorridorOrPanorama(VideoControlViewModel.Resolution) && value;
                }
                Set(value);
            }
        }

        public string QualityToggleText => Resources.ContextMenu_QualityToggle;

        public override void OnLoaded()
        {
            if (selectedCamera != null)
            {
                // CreateVideoControlViewModel returns null for an EmptyCamera, so
                // VideoControlViewModel can stay null and every use of it checks for that.
                VideoControlViewModel = CreateVideoControlViewModel(selectedCamera);
            }
            // The video control was created with the raw setting; this assignment goes through the
            // setter, which turns stretching back off for corridor or panorama resolutions.
            IsStretchingVideo = videoStretchSetting.Value;
        }

        /// <summary>
        /// Does nothing until OnLoaded has created the video control.
        /// </summary>
        public void StartStreaming()
        {
            if (VideoControlViewModel != null)
            {
                VideoControlViewModel.IsStreamingEnabled = true;
            }
        }
        
        private IMainVideoControlViewModel CreateVideoControlViewModel(Camera camera)
        {
            if (camera is EmptyCamera)
                return null;

            // The tag identifies this tile by grid size and index, built for example from rows 2,
            // columns 2 and index 3.
            var tag = viewModeAreaIdentityBuilder.ToSplitAndSequenceIdentifier(parameters.ActualRows, parameters.ActualColumns, parameters.Index);
            var viewModel = sequenceCameraControlProvider(new VideoControlViewModelParameters(camera, parameters.Quality, tag, false, false, false, true, true));

            // Sequence tiles play muted and ask for the control to be reused; stretching starts
            // from the raw setting and is corrected in OnLoaded.
            viewModel.Volume = 0;
            viewModel.ReuseControl = true;
            viewModel.IsStretchingVideo = videoStretchSetting.Value;

            return viewModel;
        }

        /// <summary>
        /// Stops the hide-cursor timer while the menu is open and starts it again once the menu
        /// closes.
        /// </summary>
        private void UpdateMouseCursorState(bool contextMenuIsOpen)
        {
            if (contextMenuIsOpen)
            {
                mouseCursorHandler.StopHideCursorTimer();
            }
            else
            {
                mouseCursorHandler.StartHideCursorTimer();
            }
        }
    }
}
