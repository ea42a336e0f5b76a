/*
 * Wraps a UDP socket task in a new task whose outcome is translated by the handlers below. Success
 * completes it, cancellation or a disposed or closed socket cancels it, any other socket error
 * faults it with an SsdpException, and any other exception faults it unchanged.
 */
using Axis.Core.Logging;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    // https://codereview.stackexchange.com/questions/57597/pattern-for-wrapping-the-apm-pattern-of-the-udpclient-class-to-tasks
    internal class ExceptionConverter : IExceptionConverter
    {
        public Task ConvertUdpExceptionsAsync(Task input)
        {
            // The completion source separates the returned task from input. Each TrySet call
            // returns false once the task is already settled, so only the first handler that runs
            // decides the outcome.
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

            input
                .Then(() => tcs.TrySetResult(null))
                .Canceled(() => tcs.TrySetCanceled())
                .Catch()
                .Exception<ObjectDisposedException>(ex =>
                {
                    Log.Info("Socket was disposed, stop receiver.");
                    return tcs.TrySetCanceled();
                })
                .Catch()
                .Exception<SocketException>(ex =>
                {
                    const int WSAEINTR = 10004; // Timeout when socket was closed
                    const int WSAESHUTDOWN = 10058; // On Mac: SocketShutdownException (the socket has been shut down)
                    // An interrupted or shut-down socket counts as a stop, so the task is
                    // cancelled rather than faulted.
                    if ((int)ex.SocketErrorCode == WSAEINTR || (int)ex.SocketErrorCode == WSAESHUTDOWN)
                    {
                        Log.Info("Socket was closed, stop receiver.");
                        return tcs.TrySetCanceled();
                    }
                    return tcs.TrySetException(new SsdpException("Search failed", ex));
                })
                .Catch()
                .Exception<Exception>(ex =>
                {
                    Log.Error("Unknown error occurred {0}", ex);
                    return tcs.TrySetException(ex);
                });
            return tcs.Task;
        }
    }
}
