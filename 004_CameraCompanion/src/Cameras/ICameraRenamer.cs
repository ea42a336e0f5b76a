using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Sites.InternetSites;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Private.CameraRenamer"/> that its callers use.
    /// </summary>
    public interface ICameraRenamer
    {
        IObservable<CameraId> CameraRenamed { get; }

        void RenameCamera(CameraId cameraId, string newName);
    }
}
