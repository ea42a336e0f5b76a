namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// The API of the <see cref="DefaultStreamProfileService"/> 
    /// tags different stream profiles with a quality. 
    /// </summary>
    public enum StreamProfileQuality
    {
        /// <summary>
        /// The name matches none of the known default profile prefixes.
        /// </summary>
        Unknown,
        High,
        Low
    }
}
