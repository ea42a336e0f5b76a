/*
 * Immutable record of one validation request: the camera, its device serial number, and whether
 * all cameras of that device should be validated instead of only this one. The constructor rejects
 * a null or whitespace serial number.
 */
using System;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Validators.Private.Notification
{
    internal class ValidationRequiredNotification
    {
        public ValidationRequiredNotification(CameraId cameraId, string serialNumber, bool validateDevice)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            CameraId = cameraId;
            SerialNumber = serialNumber;
            ValidateDevice = validateDevice;
        }

        public CameraId CameraId { get; }
        public string SerialNumber { get; }
        public bool ValidateDevice { get; }

        public override string ToString()
        {
            // Invariant formatting keeps the log text the same whatever the current culture is.
            return FormattableString.Invariant($"CameraId: {CameraId}, SerialNumber: {SerialNumber}, ValidateDevice: {ValidateDevice}");
        }
    }
}
