/*
 * Immutable snapshot of one camera's configuration progress. It derives completion, status and
 * message from the operation list and an optional error. An error always counts as complete, so an
 * error can end loading early.
 */
namespace CameraCompanion.Cameras.Status
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using Axis.Core.Contracts;

    using Configuration;
    using Configuration.ConfigurationTasks;

    using ErrorStatus;
    using ErrorStatus.ConfigurableError;

    using Properties;

    public class ConfigurationStatusNotification
    {
        public ConfigurationStatusNotification(
            CameraId cameraId,
            IEnumerable<OperationState> operationTasks,
            bool isConfiguringDevice,
            ICameraError error = null)
        {
            Parameter.RequiresNotNull(operationTasks, nameof(operationTasks));
            this.CameraId = cameraId;
            // ToList copies the operations, so later changes to the caller's sequence do not
            // change this snapshot.
            this.ConfigurationOperations = operationTasks.ToList();
            this.IsConfiguringDevice = isConfiguringDevice;
            this.Error = error;
        }

        public CameraId CameraId { get; }

        /// <summary>
        /// True when there is an error, no operations, or every operation is Completed; e.g. 3
        /// operations with 2 Completed and no error gives false.
        /// </summary>
        public bool IsComplete => (this.HasError || !this.ConfigurationOperations.Any())
                                  || this.ConfigurationOperations.All(
                                      operation => operation.Status == OperationStatus.Completed);

        /// <summary>
        /// A finished camera is configurable without an error, or when its error is an
        /// IConfigurableCameraError.
        /// </summary>
        public bool IsConfigurable => this.IsComplete && (!this.HasError || this.Error is IConfigurableCameraError);

        public bool IsConfiguringDevice { get; }

        public IList<OperationState> ConfigurationOperations { get; }

        public ICameraError Error { get; }

        public bool HasError => this.Error != null;

        public ConfigurationStatus Status
        {
            get
            {
                // Incomplete means Loading; with the 2-of-3 example above this returns Loading
                // even though no error exists.
                if (!this.IsComplete)
                {
                    return ConfigurationStatus.Loading;
                }

                return this.Error?.ConfigurationStatus ?? ConfigurationStatus.Ok;
            }
        }

        public string StatusMessage
        {
            get
            {
                if (this.IsComplete && !this.HasError)
                {
                    return Resources.ConfigurationStatus_Ok;
                }

                // While still loading without an error this yields an empty string, not the Ok
                // text.
                return this.Error?.ErrorStatusMessage ?? string.Empty;
            }
        }

        public override string ToString()
        {
            var result = new StringBuilder().AppendFormat(CultureInfo.InvariantCulture, "Status: {0}", this.Status);

            if (this.HasError)
            {
                result.AppendFormat(CultureInfo.InvariantCulture, ", Error: {0}", this.Error);
            }

            result.AppendFormat(CultureInfo.InvariantCulture, ", Camera: {0}", this.CameraId);

            return result.ToString();
        }
    }
}
