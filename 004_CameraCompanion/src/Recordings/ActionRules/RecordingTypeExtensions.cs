/*
 * Sorts RecordingType values into motion-related families for callers that branch on the kind of
 * trigger.
 */
namespace CameraCompanion.Recordings.ActionRules
{
    public static class RecordingTypeExtensions
    {
        /// <summary>
        /// True for every video motion type plus PIR motion and custom trigger; all other types
        /// give false.
        /// </summary>
        public static bool IsMotionOrCustomType(this RecordingType source)
        {
            return source.IsVideoMotionType() ||
                   source == RecordingType.PirMotion ||
                   source == RecordingType.CustomTrigger;
        }

        public static bool IsVideoMotionType(this RecordingType source)
        {
            return source == RecordingType.Vmd4 ||
                   source == RecordingType.Vmd3 ||
                   source == RecordingType.Vmd2 ||
                   source == RecordingType.VideoMotion ||
                   source == RecordingType.VmdUniversal;
        }
    }
}
