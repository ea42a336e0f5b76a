namespace Telvonex.Dewarp
{
    /// <summary>
    /// How a fisheye camera is mounted, which decides how its image is dewarped.
    /// </summary>
    /// <remarks>
    /// Wall, Ceiling and Desk have the dewarping transform's orientation codes 1, 2 and 3.
    /// NotApplicable, Normal and Unknown are one value: a mount that is not dewarped.
    /// </remarks>
    public enum TiltOrientation
    {
        NotApplicable = 0,
        Normal = NotApplicable,
        Unknown = NotApplicable,
        Wall = 1,
        Ceiling = 2,
        Desk = 3,
    }
}
