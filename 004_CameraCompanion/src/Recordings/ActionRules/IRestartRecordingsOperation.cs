using CameraCompanion.Configuration.Operations;

namespace CameraCompanion.Recordings.ActionRules
{
    /// <summary>
    /// The configuration step that restarts a camera's recordings after a change that stops its
    /// streams (image settings, rotation, time).
    /// </summary>
    internal interface IRestartRecordingsOperation : ICameraOperation
    {
    }
}
