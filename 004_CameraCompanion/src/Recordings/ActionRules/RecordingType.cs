namespace CameraCompanion.Recordings.ActionRules
{
    /// <summary>
    /// Trigger kinds a recording rule may use.
    /// </summary>
    public enum RecordingType
    {
        Continuous,
        VideoMotion,
        PirMotion,
        CustomTrigger,
        Vmd2,
        Vmd3,
        Vmd4,
        VmdUniversal,
        // No trigger: a configuration that records nothing (no motion window).
        None,
        // The default motion rules name the device's motion analytics so; it is the universal VMD trigger.
        Analytics = VmdUniversal
    }
}
