/*
 * View model of the motion detection dialog, combining a live video control with a configuration
 * control. The constructor builds the video control for the given camera, then asks the config
 * control provider for a control matching the configuration. Overlay, configuration and
 * remove-point command are forwarded from that config control, so it owns the editable state.
 * ShowHelp chooses the help topic from the config control's runtime type.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System;
    using System.Windows.Input;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using CameraCompanion.Cameras;
    using CameraCompanion.Common.Commands;
    using CameraCompanion.Common.UI.Progress;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Media.ViewModes;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
    using CameraCompanion.Recordings.UdpAlarm;

    using global::Common.Help;

    using Resources = CameraCompanion.Properties.Resources;

    /// <summary>
    ///     Provides the ability to tune the motion detection engine.
    /// </summary>
    internal class VmdDialogViewModel : ExtendedDialogViewModelBase, IVmdDialogViewModel
    {
        private readonly IHelpService helpService;

        public VmdDialogViewModel(VmdDialogViewModelParameters parameters, IHelpService helpService, Func<VideoControlViewModelParameters, IVmdVideoControlViewModel> cameraControlProvider, IVmdConfigControlViewModelProvider vmdConfigControlViewModelProvider, IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder)
        {
            // Only parameters is checked. A null provider, builder or help service fails only when
            // it is first used.
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            this.helpService = helpService;
            // The video control streams the camera at high quality. Its identity is built from the
            // camera id through the view mode area builder, followed by five fixed flag arguments.
            this.VmdVideoControlViewModel = cameraControlProvider(new VideoControlViewModelParameters(parameters.Camera, StreamProfileQuality.High, viewModeAreaIdentityBuilder.ToGlobalIdentifier(parameters.Camera.Id), true, false, false, false, false));
            this.VmdConfigControlViewModel = vmdConfigControlViewModelProvider.Provide(parameters.VmdConfiguration);
        }

        public IVmdVideoControlViewModel VmdVideoControlViewModel { get; }
        public IVmdConfigControlViewModel VmdConfigControlViewModel { get; }

        public IViewModelBase OverlayControlViewModel 
        {
            get
            {
                return this.VmdConfigControlViewModel.OverlayControlViewModel;
            }
        }

        /// <summary>
        /// The displayer service reads this after a confirmed dialog and casts it to the concrete
        /// configuration type it supplied.
        /// </summary>
        public IVmdConfiguration VmdConfiguration
        {
            get
            {
                return this.VmdConfigControlViewModel.VmdConfiguration;
            }
        }

        public ICommand RemoveSelectedPointCommand
        {
            get
            {
                return this.VmdConfigControlViewModel.RemoveSelectedPointCommand;
            }
        }

        /// <summary>
        /// VMD 3 is tested first, so a control implementing both interfaces gets the VMD 3 topic.
        /// Any control matching neither interface falls back to the regular VMD topic.
        /// </summary>
        protected override void ShowHelp()
        {
            HelpId helpId;
            if (this.VmdConfigControlViewModel is IVmd3ConfigControlViewModel)
            {
                helpId = HelpId.Vmd3ConfigurationHelp;
            }
            else if (this.VmdConfigControlViewModel is IVmd2ConfigControlViewModel)
            {
                helpId = HelpId.Vmd2ConfigurationHelp;
            }
            else
            {
                helpId = HelpId.VmdConfigurationHelp;
            }

            Log.Info("ControlEvent - show help id: {0}", helpId);
            this.helpService.ShowHelp(this, helpId);
        }
    }
}
