namespace CameraCompanion.Recordings.Profiles.MotionSelection.Private
{
    using System.Windows;
    using System.Windows.Input;

    using Axis.UI.Mvvm;

    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.MotionDetection;

    /// <summary>
    /// The motion choice of the motion recording settings dialog: video motion, PIR motion (where the
    /// camera has a PIR sensor) or the custom trigger already configured on the camera; one is
    /// selected at a time. Video motion keeps the camera's current detector, or takes the most
    /// capable one it supports (VMD4, VMD3, the VMD2 application, then the built-in detector).
    /// </summary>
    internal class MotionSelectionControlViewModel : ViewModelBase, IMotionSelectionControlViewModel
    {
        private readonly MotionSelectionControlViewModelParameters parameters;

        public MotionSelectionControlViewModel(MotionSelectionControlViewModelParameters parameters, IVmdDialogDisplayer vmdDialogDisplayer)
        {
            this.parameters = parameters;
            this.CurrentRecordingType = parameters.RecordingType;
            this.IsPirMotionSelected = parameters.RecordingType == RecordingType.PirMotion;
            this.IsCustomTriggerSelected = parameters.RecordingType == RecordingType.CustomTrigger;
            this.IsVideoMotionSelected = !this.IsPirMotionSelected && !this.IsCustomTriggerSelected;
            this.DisplayVmdDialogCommand = new RelayCommandAsync(
                () => vmdDialogDisplayer.DisplayVmdConfigurationDialogAsync(parameters.Camera, this),
                () => this.IsVideoMotionSelected);
        }

        public ICommand DisplayVmdDialogCommand { get; }

        public bool IsVideoMotionSelected
        {
            get => this.Get<bool>();
            set => this.Select(value, nameof(this.IsVideoMotionSelected));
        }

        public bool IsPirMotionSelected
        {
            get => this.Get<bool>();
            set => this.Select(value, nameof(this.IsPirMotionSelected));
        }

        public bool IsCustomTriggerSelected
        {
            get => this.Get<bool>();
            set => this.Select(value, nameof(this.IsCustomTriggerSelected));
        }

        public Visibility VideoMotionSelectionVisibility => Visibility.Visible;

        public Visibility PirMotionSelectionVisibility =>
            this.parameters.HasPirSupport || this.CurrentRecordingType == RecordingType.PirMotion ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Custom triggers are made outside the program, so the choice is offered only to keep one.
        /// </summary>
        public Visibility CustomTriggerSelectionVisibility =>
            this.CurrentRecordingType == RecordingType.CustomTrigger ? Visibility.Visible : Visibility.Collapsed;

        public RecordingType CurrentRecordingType { get; }

        public RecordingType GetSelectedRecordingType()
        {
            if (this.IsPirMotionSelected)
            {
                return RecordingType.PirMotion;
            }

            if (this.IsCustomTriggerSelected)
            {
                return RecordingType.CustomTrigger;
            }

            if (this.CurrentRecordingType.IsVideoMotionType())
            {
                return this.CurrentRecordingType;
            }

            return this.parameters.HasVmd4Support ? RecordingType.Vmd4
                : this.parameters.HasVmd3Support ? RecordingType.Vmd3
                : this.parameters.HasApplicationSupport ? RecordingType.Vmd2
                : RecordingType.VideoMotion;
        }

        /// <summary>
        /// Selecting one choice clears the other two; clearing a choice alone is ignored, so one
        /// stays selected.
        /// </summary>
        private void Select(bool value, string propertyName)
        {
            if (!value)
            {
                return;
            }

            this.Set(propertyName == nameof(this.IsVideoMotionSelected), nameof(this.IsVideoMotionSelected));
            this.Set(propertyName == nameof(this.IsPirMotionSelected), nameof(this.IsPirMotionSelected));
            this.Set(propertyName == nameof(this.IsCustomTriggerSelected), nameof(this.IsCustomTriggerSelected));
        }
    }
}
