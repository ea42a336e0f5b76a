using System;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;

namespace CameraCompanion.Common.UI.Progress.Private
{
    /// <summary>
    /// Manages the behavior of the progress dialog.
    /// </summary>
    internal class ProgressDialogViewModel : ExtendedDialogViewModelBase, IProgressDialogViewModel
    {
        /// <summary>
        /// Value indicating that the user canceled the operation.
        /// </summary>
        private bool isCanceled;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialogViewModel"/> class.
        /// </summary>
        public ProgressDialogViewModel()
        {
            // CanCancel disables the command after the first use and whenever no CancelAction is
            // set.
            this.CancelCommand = new RelayCommand(this.Cancel, this.CanCancel);
        }

        /// <summary>
        /// Gets the CancelCommand, the command that is responsible for canceling the operation.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return this.Get<ICommand>(nameof(this.CancelCommand)); }
            private set { this.Set(value, nameof(this.CancelCommand)); }
        }

        /// <summary>
        /// Gets or sets the title of the window.
        /// </summary>
        public string Title
        {
            get { return this.Get<string>(nameof(this.Title)); }
            set { this.Set(value, nameof(this.Title)); }
        }

        /// <summary>
        /// Gets or sets the header text of the control.
        /// </summary>
        public string Description
        {
            get { return this.Get<string>(nameof(this.Description)); }
            set { this.Set(value, nameof(this.Description)); }
        }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        public double ProgressValue
        {
            get { return this.Get<double>(nameof(this.ProgressValue)); }
            set { this.Set(value, nameof(this.ProgressValue)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the progress bar should be indeterminate.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return this.Get<bool>(nameof(this.IsIndeterminate)); }
            set { this.Set(value, nameof(this.IsIndeterminate)); }
        }

        /// <summary>
        /// Gets a value indicating whether the cancel action has been supplied.
        /// </summary>
        public bool IsCancelSupported => CancelAction != null;

        /// <summary>
        /// Gets or sets the cancel action.
        /// </summary>
        public Action CancelAction { get; set; }

        /// <inheritdoc />
        public override Visibility HelpVisibility => Visibility.Collapsed;

        /// <inheritdoc />
        public override Visibility CloseVisibility => IsCancelSupported ? Visibility.Visible : Visibility.Collapsed;

        /// <inheritdoc />
        protected override void ShowHelp()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Cancels the operation.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void Cancel(object parameter)
        {
            // The flag is set before the action runs, so if the action throws the command still
            // stays disabled.
            Log.Info("ControlEvent - Cancel clicked.");
            this.isCanceled = true;
            this.CancelAction.Invoke();
        }

        /// <summary>
        /// Determines whether the cancel command can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>A value indicating whether the cancel command can execute.</returns>
        private bool CanCancel(object parameter)
        {
            return this.CancelAction != null && !this.isCanceled;
        }
    }
}
