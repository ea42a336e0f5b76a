/*
 * Builds the view model behind the motion detection dialog. The constructor asks the supplied
 * factory for a live video view model for the dialog's camera, and asks the provider for a config
 * control view model that matches the stored configuration. The overlay, the edited configuration
 * and the point-removal command are all forwarded from that config control, so the dialog never
 * keeps its own copy of the edited settings. Help picks its topic from the runtime type of the
 * config control.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Media.ViewModes;
    using global::Common.Help;
    using System;
    using System.Windows.Input;
    using Vmd2;
    using Vmd3;
    using Vmd4;

    internal class VmdDialogViewModel : ExtendedDialogViewModelBase, IVmdDialogViewModel
    {
        private readonly IHelpService helpService;

        public VmdDialogViewModel(
            VmdDialogViewModelParameters parameters,
            IHelpService helpService,
            Func<VideoControlViewModelParameters, IVmdVideoControlViewModel> cameraControlProvider,
            IVmdConfigControlViewModelProvider vmdConfigControlViewModelProvider,
            IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            this.helpService = helpService;
            // The video control gets the camera, high stream quality and an area identity derived
            // from the camera id. The five flags are passed on as given.
            this.VmdVideoControlViewModel = cameraControlProvider.Invoke(new VideoControlViewModelParameters(
                parameters.Camera,
                Media.StreamProfiles.StreamProfileQuality.High,
                viewModeAreaIdentityBuilder.ToGlobalIdentifier(parameters.Camera.Id),
                true,
                false,
                false,
                false,
                false));
            // The configuration is passed in as loaded. Its kind decides which config control
            // comes back, and so which help topic ShowHelp later picks.
            this.VmdConfigControlViewModel = vmdConfigControlViewModelProvider.Provide(parameters.VmdConfiguration);
        }

        public IVmdVideoControlViewModel VmdVideoControlViewModel { get; }

        public IVmdConfigControlViewModel VmdConfigControlViewModel { get; }

        public IViewModelBase OverlayControlViewModel => this.VmdConfigControlViewModel.OverlayControlViewModel;

        /// <summary>
        /// Read from the config control on every access, so callers get the current edits and not
        /// the configuration passed to the constructor.
        /// </summary>
        public IVmdConfiguration VmdConfiguration => VmdConfigControlViewModel.VmdConfiguration;

        public ICommand RemoveSelectedPointCommand => this.VmdConfigControlViewModel.RemoveSelectedPointCommand;

        protected override void ShowHelp()
        {
            // The generic dialog topic stays as the fallback when the config control matches none
            // of the three version interfaces.
            var helpId = HelpId.VmdDialog;

            // The interfaces are tested from newest to oldest. If a control implemented more than
            // one, the highest version would win.
            if (this.VmdConfigControlViewModel is IVmd4ConfigControlViewModel)
            {
                helpId = HelpId.VmdDialogVmd4;
            }
            else if (this.VmdConfigControlViewModel is IVmd3ConfigControlViewModel)
            {
                helpId = HelpId.VmdDialogVmd3;
            }
            else if (this.VmdConfigControlViewModel is IVmd2ConfigControlViewModel)
            {
                helpId = HelpId.VmdDialogVmd2;
            }

            Log.Info("ControlEvent - show help id: {0}", helpId);
            this.helpService.ShowHelp(this, helpId);
        }
    }

    /// <summary>
    /// An immutable pair holding the camera and its configuration, both rejected if null.
    /// </summary>
    internal class VmdDialogViewModelParameters
    {
        public VmdDialogViewModelParameters(CameraCompanion.Cameras.Camera camera, IVmdConfiguration vmdConfiguration)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(vmdConfiguration, nameof(vmdConfiguration));
            this.Camera = camera;
            this.VmdConfiguration = vmdConfiguration;
        }

        public CameraCompanion.Cameras.Camera Camera { get; }

        public IVmdConfiguration VmdConfiguration { get; }
    }
}
