/*
 * Shows one device's connection state and configuration progress. The constructor subscribes to
 * connection and configuration notifications, each filtered to this serial number, and Dispose
 * ends both subscriptions. Connection notifications are copied into ConnectionStatus.
 * Configuration notifications set Status and then rebuild ProgressSteps and ProgressStepText. That
 * rebuild happens only while the device is in maintenance, the notification is not complete and at
 * least two described operations exist; otherwise the steps are emptied.
 */
namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Status
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    using Axis.Core;
    using Contracts = Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using CameraCompanion.Cameras.Status;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Configuration.Private;
    using CameraCompanion.Devices.DeviceConnection;

    /// <summary>
    /// The device status view model.
    /// </summary>
    internal class DeviceStatusViewModel : ViewModelBase, IDeviceStatusViewModel, IDisposable
    {
        private readonly string serialNumber;
        private readonly Func<ConfigurationProgressStepParameters, IConfigurationProgressStep> provider;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IDisposable configurationStatusSubscription;
        private readonly IDisposable connectionStatusSubscription;
        private readonly ILog log = Log.Create();

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStatusViewModel"/> class.
        /// </summary>
        /// <param name="serialNumber">
        /// The serial number.
        /// </param>
        /// <param name="configurationStatusService">
        /// The configuration status service.
        /// </param>
        /// <param name="progressStepProvider">
        /// A function that provides a progress step view model.
        /// </param>
        /// <param name="connectionStatusService">
        /// The connection status service.
        /// </param>
        public DeviceStatusViewModel(
            string serialNumber,
            IConfigurationStatusService configurationStatusService,
            Func<ConfigurationProgressStepParameters, IConfigurationProgressStep> progressStepProvider,
            IConnectionStatusService connectionStatusService)
        {
            Contracts.Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            this.log.Debug($"Created for {serialNumber}");

            this.serialNumber = serialNumber;
            this.provider = progressStepProvider;
            this.connectionStatusService = connectionStatusService;
            // Starts as an empty list, so ProgressSteps is not null before the first notification
            // arrives.
            this.ProgressSteps = new List<IConfigurationProgressStep>();
            // Both subscriptions begin here and stay active until Dispose, so handlers can run as
            // soon as the constructor returns.
            this.configurationStatusSubscription = configurationStatusService.DeviceStatusChanged
                .Where(n => n.SerialNumber == serialNumber)
                .Subscribe(this.OnStatusChanged);

            this.connectionStatusSubscription = connectionStatusService
                .ConnectionStatusChanged.Where(n => n.SerialNumber == serialNumber)
                .Subscribe(this.UpdateConnectionStatus);
        }

        /// <inheritdoc />
        public ConnectionStatus ConnectionStatus
        {
            get => this.Get<ConnectionStatus>();
            private set => this.Set(value);
        }

        /// <inheritdoc />
        public IList<IConfigurationProgressStep> ProgressSteps
        {
            get => this.Get<IList<IConfigurationProgressStep>>();
            private set => this.Set(value);
        }

        /// <inheritdoc />
        public string ProgressStepText
        {
            get => this.Get<string>();
            private set => this.Set(value);
        }

        /// <inheritdoc />
        public ConfigurationStatus Status
        {
            get => this.Get<ConfigurationStatus>();
            private set => this.Set(value);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.log.Debug("Disposing");
            this.configurationStatusSubscription.Dispose();
            this.connectionStatusSubscription.Dispose();
        }

        private void UpdateConnectionStatus(ConnectionStatusChangedNotification notification)
        {
            this.ConnectionStatus = notification.NewStatus;
        }

        private void OnStatusChanged(DeviceStatusNotification statusNotification)
        {
            this.Status = statusNotification.Status;
            // Operations with a null or empty Description are dropped and never count as steps.
            // The query is deferred, so LastOrDefault, Count and Select each walk
            // ConfigurationOperations again.
            var validOperations = statusNotification
                .ConfigurationOperations.Where(operation => !string.IsNullOrEmpty(operation.Description));

            // When the last described operation is Completed, the existing steps are kept
            // unchanged and only a null text becomes empty. For operations [A Completed, B
            // Completed] the method returns here. An empty sequence gives null, which fails this
            // test and goes on to the reset below.
            if (validOperations.LastOrDefault()?.Status == OperationStatus.Completed)
            {
                if (this.ProgressStepText == null)
                {
                    this.ProgressStepText = string.Empty;
                }

                return;
            }

            var operationsCount = validOperations.Count();

            // For example, three described operations, an InMaintenance device and an incomplete
            // notification lead to a rebuild. One operation, a device not in maintenance or a
            // complete notification instead clears the steps and text.
            if (!this.connectionStatusService.HasStatus(
                    this.serialNumber,
                    ConnectionStatus.InMaintenance)
                || statusNotification.IsComplete
                || operationsCount < 2)
            {
                this.ProgressSteps = new List<IConfigurationProgressStep>();
                this.ProgressStepText = string.Empty;
                return;
            }

            this.log.Debug("Updating progress.");
            // Steps are numbered from 1 together with the total, so three operations give
            // parameters (op, 1, 3), (op, 2, 3) and (op, 3, 3).
            this.ProgressSteps = validOperations.Select(
                (o, i) => this.provider(new ConfigurationProgressStepParameters(o, i + 1, operationsCount))).ToList();
            // The text comes from the first Ongoing step. When no step is ongoing, the previous
            // text stays.
            this.ProgressStepText = this.ProgressSteps.FirstOrDefault(operation => operation.OperationStatus == OperationStatus.Ongoing)
                ?.StepText
                ?? this.ProgressStepText;

            this.log.Debug($"Progress text: {this.ProgressStepText}");
        }
    }
}
