using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Operations
{
    /// <summary>
    /// A camera step that returns a result to the caller (implemented by CameraOperation&lt;TResult&gt;).
    /// </summary>
    public interface ICameraOperation<TResult> : IOperation<Camera, TResult>
    {
    }
}
