namespace CameraCompanion.Devices.IOPorts
{
    /// <summary>
    /// State of an I/O or virtual input port as events and port queries report it.
    /// </summary>
    public enum PortState
    {
        Unknown,
        Active,
        Inactive,
        Indeterminate
    }
}
