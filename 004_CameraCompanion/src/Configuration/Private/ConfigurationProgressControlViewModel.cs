/*
 * Shows step-by-step progress of a camera's configuration while its device is in maintenance. The
 * constructor subscribes to that camera's configuration-status notifications and ties the
 * subscription's disposal to the camera's removal. Each notification rebuilds the step list from
 * the operations that have a description, turning each numbered
 * ConfigurationProgressStepParameters into a step through the injected factory. It also picks the
 * text of the ongoing step. ConfigurationProgressStep fixes its status and texts when it is built
 * and derives its opacity and font weight from that status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private
{
    internal class ConfigurationProgressControlViewModel : ViewModelBase, IConfigurationProgressControlViewModel
    {
        /// <summary>
        /// This factory builds one step from its parameters and is called once per described
        /// operation on every rebuild.
        /// </summary>
        private readonly Func<ConfigurationProgressStepParameters, IConfigurationProgressStep> provider;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly ICameraService cameraService;

        public ConfigurationProgressControlViewModel(CameraId cameraId,
            IConfigurationStatusService configurationStatusService,
            Func<ConfigurationProgressStepParameters, IConfigurationProgressStep> progressStepProvider,
            IDisposer disposer,
            IConnectionStatusService connectionStatusService,
            ICameraService cameraService)
        {
            provider = progressStepProvider;
            this.connectionStatusService = connectionStatusService;
            this.cameraService = cameraService;

            ProgressSteps = new List<IConfigurationProgressStep>();

            var subscription = configurationStatusService.ConfigurationStatusChanged(cameraId)
                                                         .Subscribe(OnStatusChanged);

            disposer.DisposeWhenCameraIsRemoved(subscription, cameraId);
        }

        public IList<IConfigurationProgressStep> ProgressSteps
        {
            get => Get<IList<IConfigurationProgressStep>>();
            private set => Set(value);
        }

        public string ProgressStepText
        {
            get => Get<string>();
            private set => Set(value);
        }

        private void OnStatusChanged(CameraConfigurationStatusNotification statusNotification)
        {
            // Operations without a description are never shown and do not count toward the step
            // total. This query is lazy, so LastOrDefault, Count and the Select below each
            // enumerate it again.
            var filteredOperations = statusNotification.ConfigurationOperations
                .Where(operation => !string.IsNullOrEmpty(operation.Description));
            var operationState = filteredOperations.LastOrDefault();
            // When the last described operation is completed, the existing steps and text are left
            // as they are; the text is only set to empty if it was still null. An empty operation
            // list yields null here and falls through to the checks below.
            if (operationState?.Status == OperationStatus.Completed)
            {
                ProgressStepText ??= string.Empty;
                return;
            }

            // Without a device for the camera, its maintenance status cannot be checked, so
            // nothing is changed.
            if (!cameraService.TryGetDevice(statusNotification.CameraId, out var device))
            {
                return;
            }

            var count = filteredOperations.Count();

            // Steps are shown only when three conditions hold: the device is in maintenance, the
            // notification is not complete, and there are at least two described operations. A
            // single operation therefore shows no list.
            if (!connectionStatusService.HasStatus(device.SerialNumber, ConnectionStatus.InMaintenance) ||
                statusNotification.IsComplete ||
                count < 2)
            {
                // ProgressSteps is replaced with a new empty list, so a view bound to it sees
                // a property change.
                ProgressSteps = new List<IConfigurationProgressStep>();
                ProgressStepText = string.Empty;
                return;
            }

            // Step numbers start at 1. For example, three operations produce steps numbered 1, 2
            // and 3, each carrying a count of 3.
            ProgressSteps = filteredOperations
                .Select((o, i) => new ConfigurationProgressStepParameters(o, i + 1, count))
                .Select(provider)
                .ToList();

            // If no step is ongoing, the previous text is kept rather than cleared.
            ProgressStepText = ProgressSteps
                .FirstOrDefault(operation => operation.OperationStatus == OperationStatus.Ongoing)?
                .StepText ?? ProgressStepText;
        }
    }

    internal class ConfigurationProgressStep : ViewModelBase, IConfigurationProgressStep
    {
        public ConfigurationProgressStep(ConfigurationProgressStepParameters parameters)
        {
            OperationStatus = parameters.OperationState.Status;

            // The step text is formatted from the step number and the total. The tooltip is
            // formatted from the step number and the operation's description.
            StepText = string.Format(Resources.ConfigurationProgress_Step, parameters.OperationNumber, parameters.OperationCount);
            ToolTipOperationDescription = string.Format(Resources.ConfigurationProgress_OperationDescription, parameters.OperationNumber, parameters.OperationState.Description);
        }

        public OperationStatus OperationStatus { get; }

        public string StepText { get; }

        public string ToolTipOperationDescription { get; }

        public double StepTextOpacity
        {
            // Completed steps are dimmed to 0.4 opacity, and all others are fully opaque.
            get { return OperationStatus == OperationStatus.Completed ? 0.4 : 1.0; }
        }

        public System.Windows.FontWeight StepFontWeight
        {
            // Only the ongoing step is drawn in bold.
            get { return OperationStatus == OperationStatus.Ongoing ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal; }
        }
    }

    /// <summary>
    /// Carries one operation, its 1-based position and the total count into the step factory.
    /// </summary>
    internal class ConfigurationProgressStepParameters
    {
        public ConfigurationProgressStepParameters(OperationState operationState, int operationNumber, int operationCount)
        {
            OperationState = operationState;
            OperationNumber = operationNumber;
            OperationCount = operationCount;
        }

        public OperationState OperationState { get; }

        public int OperationNumber { get; }

        public int OperationCount { get; }
    }
}
