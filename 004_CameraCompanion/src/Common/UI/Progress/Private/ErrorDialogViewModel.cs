using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.Progress.Private
{
    /// <summary>
    /// View model for the error box.
    /// </summary>
    internal class ErrorDialogViewModel : ExtendedDialogViewModelBase, IErrorDialogViewModel
    {
        /// <summary>
        /// Indicates if all the cameras had an error.
        /// </summary>
        private readonly bool allCamerasFailed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDialogViewModel"/> class.
        /// </summary>
        /// <param name="camerasWithError">
        /// List of the cameras with error.
        /// </param>
        /// <param name="allCamerasFailed">
        /// <see langword="true"/> if all cameras failed;
        /// otherwise <see langword="false"/>.
        /// </param>
        public ErrorDialogViewModel(IEnumerable<Camera> camerasWithError, bool allCamerasFailed = false)
        {
            // There must be at least one camera, because an empty error list would make no sense.
            Parameter.RequiresNotNull(camerasWithError);
            // Any() enumerates the sequence once, and it is enumerated again later when the view
            // binds to it.
            Parameter.Requires(camerasWithError.Any());

            this.CamerasWithError = camerasWithError;
            this.allCamerasFailed = allCamerasFailed;
        }

        /// <summary>
        /// Gets the list of the cameras with error.
        /// </summary>
        public IEnumerable<Camera> CamerasWithError { get; }

        /// <summary>
        /// Gets the visibility depending on if all cameras failed or not.
        /// </summary>
        public Visibility AllCamerasFailedVisibility => this.allCamerasFailed ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Gets the warning text.
        /// </summary>
        public string WarningText
        {
            get { return this.allCamerasFailed ? Resources.ErrorDialogViewModel_AllCamerasFailed : Resources.ErrorDialogViewModel_SomeCamerasFailed; }
        }

        /// <inheritdoc />
        public override Visibility HelpVisibility => Visibility.Collapsed;

        /// <inheritdoc />
        protected override void ShowHelp()
        {
            throw new System.NotSupportedException();
        }
    }
}
