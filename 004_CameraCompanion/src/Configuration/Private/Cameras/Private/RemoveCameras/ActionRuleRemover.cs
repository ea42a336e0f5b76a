/*
 * Removes a camera's action rules from the device that provides its recorded video, as one ordered
 * step of camera removal. ShouldExecuteAsync runs the step whenever the recorded-video provider
 * for the camera is some other device, and otherwise only when the options ask to remove
 * recordings. ExecuteAsync looks up that device and first disables NVR events there if its product
 * type is PritaRo. It then removes every rule on that device that belongs to the camera's serial
 * number.
 */
using System.Threading;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Operations.RemoveCameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.ActionRules;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events;
    using CameraCompanion.Recordings.RecordedVideoProvider;

    /// <summary>
    /// A remover class that removes action rules related to the camera.
    /// </summary>
    internal class ActionRuleRemover : IRemoveCameraOperation
    {
        /// <summary>
        /// Deletes the action rules on the recording device, with the camera's serial number
        /// selecting which rules go.
        /// </summary>
        private readonly IActionRuleService actionRuleService;

        /// <summary>
        /// Maps a camera serial number to its recorded-video provider. Both the check and the
        /// execution depend on it.
        /// </summary>
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        /// <summary>
        /// Queried in ExecuteAsync to decide whether the NVR event step is needed before the rules
        /// are removed.
        /// </summary>
        private readonly IProductTypeService productTypeService;

        private readonly INvrEventConfigurationService nvrEventConfigurationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionRuleRemover"/> class.
        /// </summary>
        /// <param name="actionRuleService">The action rule settings service.</param>
        /// <param name="recordedVideoProviderService">The recorded video provider service.</param>
        /// <param name="productTypeService">The product type service.</param>
        /// <param name="nvrEventConfigurationService">The NVR event configuration service.</param>
        public ActionRuleRemover(
            IActionRuleService actionRuleService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IProductTypeService productTypeService,
            INvrEventConfigurationService nvrEventConfigurationService)
        {
            this.actionRuleService = actionRuleService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.productTypeService = productTypeService;
            this.nvrEventConfigurationService = nvrEventConfigurationService;
        }

        /// <inheritdoc />
        public OperationOrder OperationOrder => OperationOrder.RemoveActionRules;

        /// <inheritdoc />
        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(options, nameof(options));

            // Get returns a value that is compared with the camera's serial number. If a camera
            // "A" is recorded by some other device, the values differ and the step runs whatever
            // the options say.
            if (this.recordedVideoProviderService.Get(camera.SerialNumber) != camera.SerialNumber)
            {
                return Task.FromResult(true);
            }

            // When the provider is the camera itself, rules are removed only if the caller chose
            // to remove recordings.
            return Task.FromResult(options.RemoveRecordings);
        }

        /// <inheritdoc />
        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Log.Info($"Removing action rules for camera {camera}");

            // Both the event step and the rule removal target this device, not the camera, and
            // pass the camera's serial number to identify its entries.
            var configuredOnDevice = this.recordedVideoProviderService.GetDevice(camera.SerialNumber);
            // Events are disabled before the rules are removed, and only on PritaRo devices. Any
            // other product type goes straight to rule removal.
            if (await this.productTypeService.GetAsync(configuredOnDevice.SerialNumber) == ProductType.PritaRo)
            {
                await this.nvrEventConfigurationService.DisableEventsAsync(
                    configuredOnDevice,
                    camera.SerialNumber,
                    ct);
            }

            await this.actionRuleService.RemoveAllAccActionRulesOnDeviceAsync(
                configuredOnDevice,
                camera.SerialNumber,
                ct);
            // Returns true once both awaited calls complete, and exceptions from them reach the
            // caller.
            return true;
        }
    }
}
