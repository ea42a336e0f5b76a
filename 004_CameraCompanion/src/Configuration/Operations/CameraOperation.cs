/*
 * Adapts an asynchronous delegate over a Camera into an ICameraOperation. RunAsync only invokes
 * the delegate and returns its task, and Description is always empty.
 */
namespace CameraCompanion.Configuration.Operations
{
    using System;
    using System.Threading.Tasks;

    using CameraCompanion.Cameras;

    public class CameraOperation : ICameraOperation
    {
        private readonly Func<Camera, Task> operationProvider;

        public CameraOperation(Func<Camera, Task> operationProvider)
        {
            this.operationProvider = operationProvider;
        }

        public string Description => string.Empty;

        public Task RunAsync(Camera subject)
        {
            return this.operationProvider.Invoke(subject);
        }

        public override string ToString()
        {
            // Yields the delegate target's type name and the method name, joined by a dot.
            return this.operationProvider.Target.GetType().Name + "." + this.operationProvider.Method.Name;
        }
    }
}
