/*
 * Result-returning form of CameraOperation. It wraps a delegate that maps a Camera to a
 * Task<TResult>, hands that task back unchanged from RunAsync, and reports an empty Description.
 */
namespace CameraCompanion.Configuration.Operations
{
    using System;
    using System.Threading.Tasks;

    using CameraCompanion.Cameras;

    public class CameraOperation<TResult> : ICameraOperation<TResult>
    {
        private readonly Func<Camera, Task<TResult>> operationProvider;

        public CameraOperation(Func<Camera, Task<TResult>> operationProvider)
        {
            this.operationProvider = operationProvider;
        }

        public string Description => string.Empty;

        public Task<TResult> RunAsync(Camera subject)
        {
            return this.operationProvider.Invoke(subject);
        }

        public override string ToString()
        {
            // Produces the same TargetType.MethodName text as the non-generic form; TResult does
            // not appear in it.
            return this.operationProvider.Target.GetType().Name + "." + this.operationProvider.Method.Name;
        }
    }
}
