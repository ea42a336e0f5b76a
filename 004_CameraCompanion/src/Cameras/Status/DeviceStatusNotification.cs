/*
 * Describes the configuration state of one device, keyed by serial number, and maps an optional
 * exception to a ConfigurationStatus. Status is computed on each read by GetConfigurationStatus
 * from the shared OperationState items and the exception. The exception is stored privately and
 * exposed only through HasError, Status and ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Axis.Core.Contracts;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Recordings.ActionRules;
using Common.Extensions;

namespace CameraCompanion.Cameras.Status
{
        public class DeviceStatusNotification
        {
            private readonly Exception exception;

            public DeviceStatusNotification(string serialNumber, IEnumerable<OperationState> operationTasks, Exception exception = null)
            {
                Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
                Parameter.RequiresNotNull(operationTasks);
                this.exception = exception;
                SerialNumber = serialNumber;
                ConfigurationOperations = operationTasks.ToList();
        }

            public string SerialNumber { get; }

            /// <summary>
            /// Any exception makes the notification complete, so an error status is reported even
            /// while operations are still pending.
            /// </summary>
            public bool IsComplete => HasError || ConfigurationOperations.All(operation => operation.Status == OperationStatus.Completed);
            public bool IsConfigurable => IsComplete && !HasError;
            public IList<OperationState> ConfigurationOperations { get; }
            public bool HasError => exception != null;
            public ConfigurationStatus Status => GetConfigurationStatus();

            /// <summary>
            /// With no operations and no exception, IsComplete is true and Status comes out as Ok,
            /// not ConfigurationStatus.Unknown.
            /// </summary>
            public static DeviceStatusNotification Unknown(string serial)
            {
                return new DeviceStatusNotification(
                    serial, 
                    Enumerable.Empty<OperationState>());
            }

            public override string ToString()
        {
            var sb = new StringBuilder()
                .AppendFormat(CultureInfo.InvariantCulture, "SerialNumber: {0}, ", SerialNumber)
                .AppendFormat(CultureInfo.InvariantCulture, "Status: {0}", Status);

            if (HasError)
            {
                // Only the type of the innermost exception is written, not its message.
                sb.AppendFormat(CultureInfo.InvariantCulture, ", Error: {0}", exception.GetBaseException().GetType());
            }

            return sb.ToString();
        }

            /// <summary>
            /// The checks run in order and the first match wins. Loading can only come out with no
            /// exception, since any exception makes IsComplete true. A trust failure is tested
            /// before timeouts, so an exception matching both reports UntrustedCertificate.
            /// </summary>
            private ConfigurationStatus GetConfigurationStatus()
            {
                if (!IsComplete)
                {
                    return ConfigurationStatus.Loading;
                }

                if (exception == null)
                {
                    return ConfigurationStatus.Ok;
                }

                if (exception.IsHttpsTrustFailureException())
                {
                    return ConfigurationStatus.UntrustedCertificate;
                }

                // Timeouts and each of the three no-contact exception types map to NoContact.
                if (exception.IsTimeoutException() || exception is NvrNoContactException ||
                    exception is Axis.Vapix.NoContactException || exception is Axis.MediaStreaming.NoContactException)
                {
                    return ConfigurationStatus.NoContact;
                }

                if (exception is NvrInvalidCredentialsException || exception is Axis.Vapix.InvalidCredentialsException)
                {
                    return ConfigurationStatus.InvalidCredentials;
                }

                if (exception is RepairableConfigurationException || exception is DeviceDiskException)
                {
                    return ConfigurationStatus.ConfigurationError;
                }

                if (exception is UpgradeStreamProfilesAndActionRulesException)
                {
                    return ConfigurationStatus.ConfigurationNeedsUpdate;
                }

            // Any other exception type yields Unknown.
            return ConfigurationStatus.Unknown;
        }
        }
}
