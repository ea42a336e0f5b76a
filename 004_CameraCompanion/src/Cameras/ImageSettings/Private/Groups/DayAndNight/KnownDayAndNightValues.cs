/*
 * Holds the IR cut filter parameter value for automatic mode.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    internal static class KnownDayAndNightValues
    {
        public const string IrCutFilterAutoValue = "auto";
    }
}
