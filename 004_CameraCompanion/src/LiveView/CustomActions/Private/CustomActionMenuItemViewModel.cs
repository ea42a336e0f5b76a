/*
 * Holds the custom action view models for one camera and reports whether they can be invoked. The
 * constructor subscribes to connection status changes filtered to the camera's serial number. It
 * then starts an asynchronous load that fetches the device's custom action rules, builds view
 * models from them, reads the current connection status and raises change notifications.
 * CanInvokeCustomActions is true only when at least one view model exists and the last known
 * status is Ok. Dispose ends the subscription and disposes each built view model.
 */
namespace CameraCompanion.LiveView.CustomActions.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Axis.Vapix.ActionRules;
    using CameraCompanion.Devices.ActionRules.CustomAction;
    using CameraCompanion.Devices.DeviceConnection;
    using Cameras;

    /// <summary>
    /// View model for the custom action menu items.
    /// </summary>
    internal class CustomActionMenuItemViewModel : ViewModelBase, ICustomActionMenuItemViewModel
    {
        private readonly ICustomActionService customActionService;
        private readonly ICustomActionViewModelBuilder customActionViewModelBuilder;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IDisposable connectionStatusChangedSubscription;
        /// <summary>
        /// Last status seen, either from the read after loading or from a later change
        /// notification. It holds the enum's default value until one of those arrives.
        /// </summary>
        private ConnectionStatus connectionStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomActionMenuItemViewModel"/> class.
        /// </summary>
        /// <param name="camera">The camera for which custom action menu item will be created.</param>
        /// <param name="customActionService">The custom action service.</param>
        /// <param name="customActionViewModelBuilder">The custom action view model builder.</param>
        /// <param name="connectionStatusService">The connection status service</param>
        public CustomActionMenuItemViewModel(
            Camera camera,
            ICustomActionService customActionService,
            ICustomActionViewModelBuilder customActionViewModelBuilder,
            IConnectionStatusService connectionStatusService)
        {
            Parameter.RequiresNotNull(camera);
            
            this.customActionService = customActionService;
            this.customActionViewModelBuilder = customActionViewModelBuilder;
            this.connectionStatusService = connectionStatusService;

            // The filter keeps notifications about other cameras from changing this camera's
            // status.
            this.connectionStatusChangedSubscription = this.connectionStatusService.ConnectionStatusChanged
                .Where(notification => notification.SerialNumber == camera.SerialNumber)
                .Subscribe(this.HandleConnectionStatusChanged);

            // The load runs without being awaited, so the constructor returns while
            // CustomActionViewModels is still null and CanInvokeCustomActions is false.
            this.GenerateAndSetNewViewModelsAsync(camera).FailOnFaulted();
        }

        /// <inheritdoc/>
        public IEnumerable<CustomActionViewModel> CustomActionViewModels { get; private set; }

        /// <inheritdoc />
        public bool CanInvokeCustomActions
        {
            get
            {
                // The null-conditional comparison with true treats a not-yet-loaded null sequence
                // as false. For example, three view models with status Ok give true, and the same
                // three with any other status give false.
                return this.CustomActionViewModels?.Any() == true && this.connectionStatus == ConnectionStatus.Ok;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.connectionStatusChangedSubscription?.Dispose();
            // The sequence is still null when Dispose runs before the asynchronous load has set
            // it.
            if (this.CustomActionViewModels != null)
            {
                foreach (CustomActionViewModel customActionViewModel in this.CustomActionViewModels)
                {
                    customActionViewModel.Dispose();
                }
            }
        }

        private async Task<IEnumerable<CustomActionViewModel>> BuildCustomActionViewModelsAsync(Camera camera)
        {
            IEnumerable<ActionRule> customActionRules = await this.customActionService.GetCustomActionsAsync(camera.Device);
            return this.customActionViewModelBuilder.BuildCustomActionViewModels(camera, customActionRules);
        }

        private async Task GenerateAndSetNewViewModelsAsync(Camera camera)
        {
            this.SetViewModels(await this.BuildCustomActionViewModelsAsync(camera));
            // The status is read after the rules are fetched, so CanInvokeCustomActions reflects
            // the connection at the moment the view models become available.
            this.connectionStatus = this.connectionStatusService.GetStatus(camera.SerialNumber);
            this.NotifyAllPropertiesChanged();
        }

        private void SetViewModels(IEnumerable<CustomActionViewModel> newCustomActionViewModels)
        {
            this.CustomActionViewModels = newCustomActionViewModels;
        }

        private void HandleConnectionStatusChanged(ConnectionStatusChangedNotification notification)
        {
            this.connectionStatus = notification.NewStatus;
            // CanInvokeCustomActions is computed and has no setter that could raise its own
            // change, so this notification is what lets bindings pick up the new status.
            this.NotifyAllPropertiesChanged();
        }
    }
}
