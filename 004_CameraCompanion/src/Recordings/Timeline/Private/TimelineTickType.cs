/*
 * Kinds of timeline tick: with text, without text or in the future, with zero meaning Unknown.
 */
namespace CameraCompanion.Recordings.Timeline.Private;

internal enum TimelineTickType
{
    Unknown = 0,
    WithText = 1,
    WithoutText = 2,
    InFuture = 3
}
