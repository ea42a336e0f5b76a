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
        VmdUniversal
    }
}
