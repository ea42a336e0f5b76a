/*
 * Pairs a camera with the callback that reports its status changes. The constructor rejects a null
 * for either one, so an instance never holds a missing camera or callback.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Installation.Acap;
using System;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessCameraParameters
    {
        public RemoteAccessCameraParameters(Camera camera,
            Action<bool, bool, AcapStatus> notifyStatusChangedAction)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(notifyStatusChangedAction, nameof(notifyStatusChangedAction));
            
            Camera = camera;
            NotifyStatusChangedAction = notifyStatusChangedAction;
        }

        public Camera Camera { get; }
        
        /// <summary>
        /// Takes two flags and an AcapStatus; the code that invokes the callback decides what the
        /// flags mean.
        /// </summary>
        public Action<bool, bool, AcapStatus> NotifyStatusChangedAction { get; }
    }
}
