// Stand-in for the maker's Axis.MediaStreaming library: the audio-transmit filter chain (microphone capture -> encoder ->
// RTSP session set up as Input over SDES/TCP to the device's speaker). No microphone is captured and nothing is sent:
// the session is set up with the simulated device at the address (contact, credentials, a duplex mode that takes audio),
// reports started and then runs until cancelled, as a transmission does while the user talks (answering a door station's
// call while it lasts).
namespace Axis.MediaStreaming.AudioTransmit
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix;
    using Axis.Vapix.Simulation;

    public static class AudioTransmitFilterChain
    {
        public static async Task RunAsync(string address, int port, NetworkCredential credentials, TimeSpan digestTimeout, CancellationToken ct, Action startedAction = null)
        {
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentNullException(nameof(address));
            }

            ct.ThrowIfCancellationRequested();
            SimulatedDevice device;
            try
            {
                device = SimulatedDevices.Authorize(new VapixDevice(address, port, credentials), UserGroup.Operator);
            }
            catch (Axis.Vapix.NoContactException e)
            {
                throw new NoContactException($"No contact with {address}:{port}.", e);
            }
            catch (VapixException e)
            {
                throw new UnauthorizedMediaAccessException($"Audio transmission to {address}:{port} was refused within {digestTimeout}: {e.Message}");
            }

            // "get" only plays the device's microphone to the client; "full", "half" and "post" take audio in.
            var duplexMode = device.GetParameter("Audio.DuplexMode");
            if (string.IsNullOrEmpty(duplexMode) || duplexMode == "get")
            {
                throw new MediaException($"{address} does not receive audio (duplex mode '{duplexMode}').");
            }

            startedAction?.Invoke();

            // Talking to a ringing door station answers its call; stopping hangs up.
            device.Answer();
            try
            {
                await Task.Delay(Timeout.Infinite, ct).ConfigureAwait(false);
            }
            finally
            {
                device.HangUp();
            }
        }
    }
}
