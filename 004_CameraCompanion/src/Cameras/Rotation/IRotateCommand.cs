using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration;
using CameraCompanion.Recordings.ActionRules;
using Common.Commands;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Cameras.Rotation
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Rotation.Private.RotateCommand"/> that its callers use.
    /// </summary>
    public interface IRotateCommand
    {
        bool CanExecute(object parameter = null);

        Task ExecuteAsync(object parameter = null);
    }
}
