/*
 * Holds one camera's configuration progress and optional error, and derives completion,
 * configurability, a ConfigurationStatus and a user message from them. The operation list is
 * copied at construction, but the OperationState items are shared references. So IsComplete and
 * the values built on it are worked out again from each item's current Status on every read.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.ErrorStatus.ConfigurableError;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;

namespace CameraCompanion.Cameras.Status
{
        public class CameraConfigurationStatusNotification
        {
        public CameraConfigurationStatusNotification(CameraId cameraId, IEnumerable<OperationState> operationTasks, bool isConfiguringDevice, ICameraError error = null)
        {
            Parameter.RequiresNotNull(operationTasks);
                this.CameraId = cameraId;
                ConfigurationOperations = operationTasks.ToList();
            IsConfiguringDevice = isConfiguringDevice;
            this.Error = error;
            }

        public CameraId CameraId { get; }
        /// <summary>
        /// An error counts as complete, and so does an empty list, since All over no items is true.
        /// Example: operations Completed and NotStarted with no error give Loading and an empty
        /// StatusMessage.
        /// </summary>
        public bool IsComplete => HasError || ConfigurationOperations.All(operation => operation.Status == OperationStatus.Completed);
            /// <summary>
            /// True when complete with no error, or complete with an error that implements
            /// IConfigurableCameraError.
            /// </summary>
            public bool IsConfigurable => IsComplete && (!HasError || Error is IConfigurableCameraError);
            public bool IsConfiguringDevice { get; }
            public IList<OperationState> ConfigurationOperations { get; }
            public ICameraError Error { get; }
            public bool HasError => Error != null;
            public ConfigurationStatus Status => !IsComplete ? ConfigurationStatus.Loading : Error?.ConfigurationStatus ?? ConfigurationStatus.Ok;

            public string StatusMessage => (IsComplete && !HasError ? Resources.ConfigurationStatus_Ok : Error?.ErrorStatusMessage) ?? string.Empty;

            public override string ToString()
        {
            var sb = new StringBuilder()
                .AppendFormat(CultureInfo.InvariantCulture, "Status: {0}", Status);

            if (HasError)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, ", Error: {0}", Error);
            }

            sb.AppendFormat(CultureInfo.InvariantCulture, ", Camera: {0}", CameraId);

            return sb.ToString();
        }
        }
}
