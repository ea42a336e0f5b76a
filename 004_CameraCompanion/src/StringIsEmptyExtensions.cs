namespace CameraCompanion
{
    /// <summary>
    /// string.IsEmpty() as called across CameraCompanion (found through the enclosing namespace).
    /// </summary>
    internal static class StringIsEmptyExtensions
    {
        /// <summary>True for the empty string; callers check null first.</summary>
        public static bool IsEmpty(this string source) => source.Length == 0;
    }
}
