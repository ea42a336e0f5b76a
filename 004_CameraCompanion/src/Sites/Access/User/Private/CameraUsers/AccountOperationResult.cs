using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// The outcome of an account change over the site: the cameras on which it failed, none when
    /// it succeeded everywhere.
    /// </summary>
    internal class AccountOperationResult
    {
        public AccountOperationResult(IEnumerable<Camera> failedCameras)
        {
            FailedCameras = failedCameras.ToList();
        }

        public IReadOnlyList<Camera> FailedCameras { get; }

        public bool Succeeded => !FailedCameras.Any();
    }
}
