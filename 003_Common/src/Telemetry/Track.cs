namespace Common.Telemetry
{
    using System;
    using System.Linq;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Telvonex.Telemetry;

    /// <summary>
    /// Static helper class to track data from the application.
    /// You need to wait for the Track instance to be resolved before invoking any of the methods. 
    /// Use IResolutionListener (which can be defined for the class that first need's Track instance to be resolved).
    /// </summary>
    [SingleInstance]
    public class Track
    {
        private static ITelemetryInstance telemetryInstance;
        private static DateTime? sessionStartTime;
        private static TrackData systemData;

        /// <summary>
        /// Initializes a new instance of the <see cref="Track"/> class.
        /// </summary>
        /// <param name="telemetryInstance">The telemetry instance.</param>
        /// <param name="sendTelemetrySetting">The send telemetry settings.</param>
        /// <param name="systemInformationService">Information about the system.</param>
        /// <param name="languageService">Language service.</param>
        public Track(
            ITelemetryInstance telemetryInstance,
            ISendTelemetrySetting sendTelemetrySetting,
            ISystemInformationService systemInformationService,
            Localization.ILanguageService languageService)
        {
            // The instance is kept in a static field, so the last Track that was built replaces
            // the telemetry target for every static call.
            Track.telemetryInstance = telemetryInstance;

            // System data is collected once at construction and reused for program start and for
            // every exception.
            systemData =
                TrackData.Create()
                    .AddCpu(systemInformationService.GetCpu())
                    .AddGpu(systemInformationService.GetGpu())
                    .AddGpuDriverVersion(systemInformationService.GetGpuDriverVersion())
                    .AddHighestScreenResolution(systemInformationService.GetHighestResolution())
                    .AddInstalledMemory(systemInformationService.GetRamSizeGB())
                    .AddNumberOfScreens(systemInformationService.GetNumberOfScreens())
                    .AddSystemArchitectureType(systemInformationService.GetSystemType())
                    .AddOperatingSystemLanguage(systemInformationService.GetOperatingSystemLanguage())
                    .AddApplicationLanguage(languageService.GetSelectedLanguageEnglish());

            // Opting out disables the instance but keeps it assigned, so IsInitialized stays true
            // and calls go to a disabled instance.
            if (!sendTelemetrySetting.Value && telemetryInstance != null)
                telemetryInstance.Disable(true);
        }

        /// <summary>
        /// Gets a value indicating whether track is initialized.
        /// </summary>
        public static bool IsInitialized => telemetryInstance != null;

        /// <summary>
        /// Program start.
        /// </summary>
        public static void ProgramStart()
        {
            // The session start is recorded only once per process, so repeated calls send no
            // second start event.
            if (sessionStartTime.HasValue || !IsInitialized)
            {
                return;
            }

            sessionStartTime = DateTime.Now;
            telemetryInstance.Event(
                TelemetryCategory.System.ToInvariantString(),
                TelemetryLabelStringConverter.GetString(TelemetryLabel.ProgramStart),
                systemData.GetDictionary());
        }

        /// <summary>
        /// Program exit.
        /// </summary>
        public static void ProgramExit()
        {
            if (!sessionStartTime.HasValue || !IsInitialized)
            {
                return;
            }

            var sessionEndTime = DateTime.Now;
            // Local times are used for the duration and UTC for the reported timestamps. For
            // example, 89.6 minutes is rounded to "90".
            var sessionDuration = sessionEndTime.Subtract(sessionStartTime.Value);
            // sessionStartTime is not cleared, so a second ProgramExit, for example after
            // FatalException, sends another exit event.
            var sessionData = TrackData.Create()
                .AddSessionStarted(sessionStartTime.Value.ToUniversalTime()
                    .ToString(System.Globalization.CultureInfo.InvariantCulture))
                .AddSessionEnded(sessionEndTime.ToUniversalTime()
                    .ToString(System.Globalization.CultureInfo.InvariantCulture))
                .AddSessionDurationMinutes(Math.Round(sessionDuration.TotalMinutes)
                    .ToString(System.Globalization.CultureInfo.InvariantCulture))
                .GetDictionary();

            telemetryInstance.Event(
                TelemetryCategory.System.ToInvariantString(),
                TelemetryLabelStringConverter.GetString(TelemetryLabel.ProgramExit),
                sessionData);

            // Flush is called because the process is expected to end soon, and queued events could
            // otherwise be lost.
            telemetryInstance.Flush();
        }

        /// <summary>
        /// Send an exception for a fatal error.
        /// For a non-fatal exception (resulted in a workaround) use NonfatalException instead.
        /// </summary>
        /// <param name="exception">The fatal exception.</param>
        public static void FatalException(Exception exception)
        {
            Parameter.RequiresNotNull(exception, nameof(exception));

            if (!IsInitialized)
            {
                Log.Warn("Call to Track before initialization");
                return;
            }

            telemetryInstance.Exception(
                TelemetryCategory.Exception.ToInvariantString(),
                exception,
                true,
                systemData.GetDictionary());

            // A fatal error also closes the session, but only if ProgramStart has run.
            ProgramExit();
        }

        /// <summary>
        /// Send an exception for non-fatal exception.
        /// For a fatal exception use FatalException instead.
        /// </summary>
        /// <param name="exception">The non-fatal exception.</param>
        /// <param name="trackData">Exception details.</param>
        public static void NonfatalException(Exception exception, TrackData trackData)
        {
            Parameter.RequiresNotNull(exception, nameof(exception));
            Parameter.RequiresNotNull(trackData, nameof(trackData));

            if (!IsInitialized)
            {
                Log.Warn("Call to Track before initialization");
                return;
            }

            // This assumes GetDictionary returns a new dictionary. Otherwise the shared system
            // data would grow with each call.
            var dictionary = systemData.GetDictionary();

            foreach (var keyValuePair in trackData.GetDictionary())
            {
                // Add throws if the track data repeats a key that is already in the system data.
                dictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }

            telemetryInstance.Exception(
                TelemetryCategory.Exception.ToInvariantString(),
                exception,
                false,
                dictionary);
        }

        /// <summary>
        /// Send an event, non-GUI or backend.
        /// </summary>
        /// <param name="category">Event category</param>
        /// <param name="label">Event label</param>
        /// <param name="trackData">Event data</param>
        public static void Event(TelemetryCategory category, TelemetryLabel label, TrackData trackData = null)
        {
            if (!IsInitialized)
            {
                Log.Warn("Call to Track before initialization");
                return;
            }

            // Events carry only the data passed in. A null trackData sends a null dictionary,
            // without the system data.
            telemetryInstance.Event(category.ToInvariantString(), TelemetryLabelStringConverter.GetString(label), trackData?.GetDictionary());
        }
    }
}
