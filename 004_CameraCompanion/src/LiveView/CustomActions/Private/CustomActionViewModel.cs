namespace CameraCompanion.LiveView.CustomActions.Private
{
    using System;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.UI.Mvvm;
    using CameraCompanion.Devices.ActionRules.CustomAction;
    using CameraCompanion.Devices.IOPorts;
    using Cameras;

    /// <summary>
    /// View model class for custom action.
    /// </summary>
    internal class CustomActionViewModel : ViewModelBase, IDisposable
    {
        private readonly ICustomActionService customActionService;
        private readonly ICustomActionErrorHandler customActionErrorHandler;
        private readonly IDisposable customActionStateChangedSubject;
        private readonly Camera camera;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomActionViewModel"/> class.
        /// </summary>
        /// <param name="customActionViewModelParameters">
        /// Parameters class hold a collection of required input parameters. Initialized in <see cref="CustomActionViewModelBuilder"/> class.
        /// </param>
        /// <param name="customActionService">The custom action service.</param>
        /// <param name="customActionErrorHandler">The error handler for invoking a custom action.</param>
        public CustomActionViewModel(
            CustomActionViewModelParameters customActionViewModelParameters,
            ICustomActionService customActionService,
            ICustomActionErrorHandler customActionErrorHandler)
        {
            Parameter.RequiresNotNull(customActionViewModelParameters);
            
            this.customActionService = customActionService;
            this.customActionErrorHandler = customActionErrorHandler;

            this.camera = customActionViewModelParameters.Camera;
            this.VirtualPort = customActionViewModelParameters.VirtualPort;
            this.CustomActionType = customActionViewModelParameters.CustomActionType;

            this.TriggerCustomActionCommand = new RelayCommandAsync(this.TriggerCustomActionAsync);
            this.Name = customActionViewModelParameters.Name;

            // Port state starts at its default value and is updated only by notifications for this
            // camera and port.
            this.customActionStateChangedSubject = customActionService.CustomActionStateChanged(
                    this.camera.SerialNumber,
                    this.VirtualPort)
                .Subscribe(this.HandleVirtualInputStateChanged);
        }

        /// <summary>
        /// Gets the name of the custom action.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the custom action type.
        /// </summary>
        public CustomActionType CustomActionType { get; }

        /// <summary>
        /// Gets a value indicating whether the checkbox is checked.
        /// </summary>
        public bool IsChecked
        {
            get => this.Get<bool>();
            private set => this.Set(value);
        }

        /// <summary>
        /// Gets the port state.
        /// </summary>
        public PortState PortState
        {
            get => this.Get<PortState>();
            private set => this.Set(value);
        }

        /// <summary>
        /// Gets the command to trigger the custom actions.
        /// </summary>
        public System.Windows.Input.ICommand TriggerCustomActionCommand { get; }
        
        private uint VirtualPort { get; }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.customActionStateChangedSubject?.Dispose();
        }

        private void HandleVirtualInputStateChanged(CustomActionNotification customActionNotification)
        {
            this.PortState = customActionNotification.PortState;
            // Only Unlimited actions show as checked while the port is active; Fixed actions never
            // appear checked.
            this.IsChecked = this.PortState == PortState.Active &&
                            this.CustomActionType == CustomActionType.Unlimited;
        }

        private async Task TriggerCustomActionAsync()
        {
            // The current port state is passed along so the service can decide what the trigger
            // does; a false result is reported to the operator.
            if (!await this.customActionService.TriggerCustomActionAsync(
                this.camera.Device,
                this.VirtualPort,
                this.CustomActionType,
                this.PortState))
            {
                this.customActionErrorHandler.Handle(this.camera, this.Name);
            }
        }
    }
}
