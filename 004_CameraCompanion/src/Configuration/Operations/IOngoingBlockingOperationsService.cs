/*
 * Tracks ongoing blocking operations by serial number and can show a dialog that returns a bool.
 */
namespace CameraCompanion.Configuration.Operations
{
    public interface IOngoingBlockingOperationsService
    {
        bool ShowOngoingBlockingOperationsDialog();

        void Add(string serialNumber);

        void Remove(string serialNumber);

        bool HasOngoingOperation(string serialNumber);
    }
}
