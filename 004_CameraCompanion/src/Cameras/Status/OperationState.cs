/*
 * Tracks one named configuration step. The status can be changed through UpdateStatus while the
 * description is fixed, and every notification holding the same instance sees each update.
 */
using CameraCompanion.Configuration;

namespace CameraCompanion.Cameras.Status
{
    public class OperationState
    {
        public OperationState(string description, OperationStatus operationStatus = OperationStatus.NotStarted)
        {
            Description = description;
            Status = operationStatus;
        }

        public OperationStatus Status { get; private set; }
        public string Description { get; }

        public void UpdateStatus(OperationStatus status)
        {
            Status = status;
        }
    }
}
