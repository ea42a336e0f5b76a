using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Cameras.Rotation
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Rotation.Private.RotateCounterclockwiseCommand"/> that its callers use.
    /// </summary>
    public interface IRotateCounterclockwiseCommand
    {
    }
}
