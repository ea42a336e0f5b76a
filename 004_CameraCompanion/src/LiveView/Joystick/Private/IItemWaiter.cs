using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// Items handed from the joystick events to the task that sends them to the camera.
    /// </summary>
    internal interface IItemWaiter<T>
    {
        void Add(T item);

        /// <summary>
        /// The next item, in the order added; waits until one is added or the waiter's token is
        /// cancelled, which throws <see cref="System.OperationCanceledException"/>.
        /// </summary>
        Task<T> TakeAsync();
    }
}
