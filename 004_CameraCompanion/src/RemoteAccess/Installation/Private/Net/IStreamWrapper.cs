/*
 * Declares the disposable stream abstraction used by the setup services, with cancellable reads,
 * writes and copying to another wrapper.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IStreamWrapper : IDisposable
    {
        Task<int> ReadAsync(byte[] buffer, int offset, int length,
            CancellationToken ct);

        Task WriteAsync(byte[] buffer, int offset, int length, 
            CancellationToken ct);

        /// <summary>
        /// Returns the underlying Stream, letting callers work with it outside the wrapper's own
        /// methods.
        /// </summary>
        Stream GetInnerStream();

        void Close();

        Task CopyToAsync(
            IStreamWrapper destination,
            int bufferSize,
            CancellationToken ct);
    }
}
