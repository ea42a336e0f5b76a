namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// What a maintenance run does to a device: restore keeps the network settings, factory default does not.
    /// </summary>
    public enum MaintenanceOperation
    {
        Restore,
        FactoryDefault,
    }
}
