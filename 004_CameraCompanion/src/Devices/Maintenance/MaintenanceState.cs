namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// Progress of a maintenance run on one device, as the maintenance page shows it.
    /// </summary>
    public enum MaintenanceState
    {
        Running,
        Successful,
        Error,
    }
}
