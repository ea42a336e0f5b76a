/*
 * Watches one I/O port on a camera by keeping an HTTP request open and turning each line it
 * streams into a PortState for Rx subscribers. StartAsync first gets the device's credentials and
 * connection details, then runs the blocking read loop on a long-running task and waits for it, so
 * the call lasts as long as monitoring does. Subscribe creates the shared subject if needed. Each
 * line read is matched against the active and inactive markers and pushed through that subject. A
 * run ends with OnCompleted or OnError, and the subject is then dropped, so observers should
 * subscribe before or while StartAsync runs.
 */
using System;
using System.IO;
using System.Net;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using Common.Net;

namespace CameraCompanion.Devices.IOPorts.Private
{
    internal class PortStateMonitor : IPortStateMonitor
    {
        /// <summary>
        /// The active marker is checked first, so a line that contains both markers counts as
        /// active.
        /// </summary>
        private const string ActiveText = ":H";
        private const string InactiveText = ":L";
        private const string MonitorUrlFormat = "{0}://{1}:{2}/telvonex-cgi/io/port.cgi?monitor={3}";
        /// <summary>
        /// This is set on the response stream, so each blocking ReadLine waits at most 15 seconds
        /// for data.
        /// </summary>
        private const int ReadTimeOutInMilliseconds = 15000;
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        
        /// <summary>
        /// Every observer shares this subject; it is created on the first Subscribe and set to null
        /// by Dispose or when a run ends.
        /// </summary>
        private Subject<PortState> portStateSubject;
        private VapixDevice vapixDevice;
        private DeviceConnectionInfo deviceConnectionInfo;
        
        private int ioPortIndex;
        private bool isMonitoring;

        public PortStateMonitor(
            IBasicAuthenticationWebTaskClient webTaskClient,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.webTaskClient = webTaskClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task StartAsync(Device device, int portIndex, CancellationToken ct)
        {
            // Only one run is allowed per instance at a time.
            if (isMonitoring)
                throw new InvalidOperationException("Monitor already started.");
            
            isMonitoring = true;
            try
            {
                ioPortIndex = portIndex;

                // Both lookups must finish before the stream opens, because BuildMonitorUrl and
                // CreateMonitorStreamReaderAsync read the fields set here.
                vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(device);
                
                Log.Info($"Monitoring port {portIndex} on {vapixDevice}.");
                
                // StartAsync returns only when the read loop ends; exceptions other than
                // WebException and IOException, such as a bad URI, propagate from here.
                await LongRunningTask.Run(()=> StartMonitorAsync(ct));
            }
            finally
            {
                // Cleared however monitoring ends, so a later start is accepted.
                isMonitoring = false;
            }
        }

        public IDisposable Subscribe(IObserver<PortState> observer)
        {
            Parameter.RequiresNotNull(observer);
            if (portStateSubject == null)
                portStateSubject = new Subject<PortState>();

            portStateSubject.Subscribe(observer);
            // The monitor itself is returned, so disposing any one subscription runs Dispose and
            // drops the subject for every observer.
            return this;
        }

        public void Dispose()
        {
            Log.Info("Port monitor disposed.");
            
            if (portStateSubject != null)
            {
                // Subject.Dispose unsubscribes the observers without signalling completion to
                // them.
                portStateSubject.Dispose();
                portStateSubject = null;
            }
        }
        
        private async Task StartMonitorAsync(CancellationToken ct)
        {
            try
            {
                // A failure to open the request surfaces as a WebException and is caught below.
                using (var monitorStreamReader = await CreateMonitorStreamReaderAsync(ct))
                {
                    monitorStreamReader.BaseStream.ReadTimeout = ReadTimeOutInMilliseconds;

                    // A read that gets no data within the timeout raises IOException, which ends
                    // monitoring with a warning and OnError to subscribers.
                    while (!ct.IsCancellationRequested && !monitorStreamReader.EndOfStream)
                    {
                        // ReadLine blocks synchronously on the thread provided by LongRunningTask.
                        var portState = monitorStreamReader.ReadLine();
                        ParsePortState(portState);
                    }

                    monitorStreamReader.Close();
                }
                
                // Null when nobody has subscribed yet, or since Dispose or an earlier run ended, in
                // which case states are dropped.
                portStateSubject?.OnCompleted();
            }
            catch (WebException e)
            {
                // Connection and read failures reach subscribers as errors; cancellation or end of
                // stream completes the sequence instead.
                portStateSubject?.OnError(e);
            }
            catch (IOException e)
            {
                Log.Warn($"Failed to read monitor stream: {e}");
                portStateSubject?.OnError(e);
            }

            // The subject has ended, so the next subscriber of a later start gets a new one.
            portStateSubject = null;
        }
        
        private async Task<StreamReader> CreateMonitorStreamReaderAsync(CancellationToken ct)
        {
            var monitorUrl = BuildMonitorUrl();
            
            var monitorStream = await webTaskClient
                .OpenReadTaskAsync(monitorUrl, vapixDevice.Credentials, ct);
            
            return new StreamReader(monitorStream);
        }

        /// <summary>
        /// Null or empty lines, and lines holding neither marker, emit nothing.
        /// </summary>
        private void ParsePortState(string portStateText)
        {
            if (string.IsNullOrEmpty(portStateText))
                return;
            
            // The check uses Contains rather than equality, so the text around the marker is
            // ignored; a line such as "x:H" yields Active.
            if (portStateText.Contains(ActiveText))
            {
                Log.Info("Door unlocked");
                portStateSubject?.OnNext(PortState.Active);
                return;
            }
            
            if (portStateText.Contains(InactiveText))
            {
                Log.Info("Door Locked");
                portStateSubject?.OnNext(PortState.Inactive);
            }
        }
        
        private Uri BuildMonitorUrl()
        {
            // FormatInvariant formats the port and the index without culture-specific formatting;
            // the Uri constructor throws if the parts do not form a valid URI.
            return new Uri(MonitorUrlFormat.FormatInvariant(
                deviceConnectionInfo.Protocol,
                deviceConnectionInfo.Address,
                deviceConnectionInfo.Port,
                ioPortIndex));
        }
    }
}
