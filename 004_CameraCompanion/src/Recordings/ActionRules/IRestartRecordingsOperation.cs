using CameraCompanion.Configuration.Operations;

namespace CameraCompanion.Recordings.ActionRules
{
    /// <summary>
    /// The camera operation that restarts a camera's recordings (<see cref="Private.RestartRecordingsOperation"/>).
    /// </summary>
    public interface IRestartRecordingsOperation : ICameraOperation
    {
    }
}
