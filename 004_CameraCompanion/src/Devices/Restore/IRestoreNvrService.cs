/*
 * Runs a restore on a recorder found by serial number, with the kind of work given by a
 * MaintenanceOperation.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.Maintenance;

namespace CameraCompanion.Devices.Restore
{
    internal interface IRestoreNvrService
    {
        Task RestoreAsync(string serialNumber, MaintenanceOperation operation);
    }
}
