/*
 * Carries the camera and the configuration needed to build VmdDialogViewModel. Both values are
 * validated as non-null at construction. They can only be set privately, so they stay fixed once
 * the object exists.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using Axis.Core.Contracts;

    using CameraCompanion.Cameras;

    /// <summary>
    ///     Parameters for <see cref="VmdDialogViewModel"/>.
    /// </summary>
    internal class VmdDialogViewModelParameters
    {
        public VmdDialogViewModelParameters(Camera camera, IVmdConfiguration vmdConfiguration)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(vmdConfiguration, nameof(vmdConfiguration));
            this.Camera = camera;
            this.VmdConfiguration = vmdConfiguration;
        }

        public Camera Camera { get; private set; }
        public IVmdConfiguration VmdConfiguration { get; private set; }
    }
}
