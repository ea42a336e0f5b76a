/*
 * Configures audio on a device during camera installation. It reads the device's audio format
 * list, number of audio sources and duplex modes in one request, works out which parameters to
 * write, and writes them in one request if there are any. AAC encoding and the per-camera audio
 * enable flags are set only when the format list contains aac; the duplex mode is added
 * independently of that. A VapixException is logged as a warning and swallowed, so installation
 * continues.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Parameters;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Wrappers.Vapix.Param;
    using Log = Axis.Core.Logging.Log;
    using Properties = Axis.Vapix.Parameters.Properties;

    sealed class AudioInstallation : IAudioInstallation {
        const string Aac = "aac";
        const string Yes = "yes";
        const string No = "no";
        const char ValueSeparator = ',';

        readonly IParamClientWrapper paramClientWrapper;

        public AudioInstallation(IParamClientWrapper paramClientWrapper) {
            this.paramClientWrapper = paramClientWrapper;
        }

        /// <summary>
        /// cameras must be non-empty, because First throws otherwise. Both requests go to the
        /// device of the first camera, and each camera contributes only its VideoSourceIndex.
        /// </summary>
        public async Task InstallAudioAsync(IEnumerable<InstallCamera> cameras) {
            try {
                var device = cameras.First().ToDevice();

                var getParameters = BuildGetParameters();
                var responseParameters = await paramClientWrapper.GetParametersAsync(device, getParameters);
                var parametersToSet = GetSetParameters(responseParameters, cameras);

                // Skips the write entirely when neither an AAC encoder nor a duplex mode was
                // found.
                if (parametersToSet.Count != 0) {
                    await paramClientWrapper.SetParametersAsync(device, parametersToSet);
                }
            } catch (VapixException e) {
                Log.Warn("Failed to install audio parameters - continuing installation anyway, {0}", e);
            }
        }

        /// <summary>
        /// Example: formats "aac", two sources and duplex "full,half" on a door station give
        /// encoding aac for sources 0 and 1, AudioSupport yes for both, Enabled yes for each
        /// camera's slot, and duplex "full".
        /// </summary>
        static NameValueCollection GetSetParameters(NameValueCollection responseParameters, IEnumerable<InstallCamera> cameras) {
            var setParameters = new NameValueCollection();

            if (HasAacEncoder(responseParameters)) {
                setParameters = BuildSetAudioParameters(responseParameters, cameras);
            }

            var duplexMode = GetHighestSupportedDuplexMode(responseParameters);
            if (!string.IsNullOrWhiteSpace(duplexMode)) {
                setParameters.Add(Audio.DuplexMode, duplexMode);
            }
            return setParameters;
        }

        /// <summary>
        /// Takes the first entry of the comma-separated list, so "full,half" yields "full". A
        /// missing key yields null and an empty value yields an empty string; the caller skips
        /// both.
        /// </summary>
        static string GetHighestSupportedDuplexMode(NameValueCollection responseParameters) {
            var duplexModes = responseParameters[Properties.Audio.DuplexMode];
            return duplexModes?.Split(ValueSeparator).FirstOrDefault();
        }

        static bool HasAacEncoder(NameValueCollection response) {
            var encoders = response[Properties.Audio.Format];
            if (string.IsNullOrWhiteSpace(encoders)) {
                Log.Info("Could not get encoders");
                return false;
            }

            // Matches whole list entries exactly and case-sensitively, so "aac" in "g711,aac"
            // counts but "AAC" does not.
            return encoders.Split(ValueSeparator).Any(e => e.Equals(Aac));
        }

        static NameValueCollection BuildSetAudioParameters(NameValueCollection response, IEnumerable<InstallCamera> cameras) {
            // A missing or non-numeric source count, or a count of zero, raises
            // VapixProtocolException instead of producing partial audio settings.
            if (!int.TryParse(response[AudioSource.NbrOfSources], out int numberOfAudioSources)) {
                throw new VapixProtocolException("Error when parsing number of audio sources.", default(Exception));
            }

            if (numberOfAudioSources == 0) {
                throw new VapixProtocolException("No audio sources found!", default(Exception));
            }

            var setParameters = new NameValueCollection();
            for (var i = 0; i < numberOfAudioSources; i++) {
                setParameters.Add(AudioSource.A(i).AudioEncoding, Aac);
            }

            // Only the first camera's product type chooses the branch. Product types other than
            // door station and camera get only the encoding entries.
            var camera = cameras.First();
            if (camera.ProductType == ProductType.DoorStation) {
                setParameters.Add(AddDoorStationParameters(cameras, numberOfAudioSources));
            } else if (camera.ProductType == ProductType.Camera) {
                setParameters.Add(AddCameraParameters(cameras));
            }

            return setParameters;
        }

        /// <summary>
        /// Writes Enabled=no into the Audio slot indexed by each camera's VideoSourceIndex.
        /// </summary>
        static NameValueCollection AddCameraParameters(IEnumerable<InstallCamera> cameras) {
            var parameters = new NameValueCollection();
            foreach (var camera in cameras) {
                parameters.Add(Audio.A((int)camera.VideoSourceIndex).Enabled, No);
            }
            return parameters;
        }

        static NameValueCollection AddDoorStationParameters(IEnumerable<InstallCamera> cameras, int numberOfAudioSources) {
            var parameters = new NameValueCollection();
            for (var i = 0; i < numberOfAudioSources; i++) {
                parameters.Add(AudioSource.A(i).AudioSupport, Yes);
            }

            foreach (var camera in cameras) {
                parameters.Add(Audio.A((int)camera.VideoSourceIndex).Enabled, Yes);
            }

            return parameters;
        }

        static string[] BuildGetParameters() => new[] {
            Properties.Audio.Format,
            AudioSource.NbrOfSources,
            Properties.Audio.DuplexMode
        };
    }
}
