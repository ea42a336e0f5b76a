/*
 * Works out a camera's capture frequency from the region's mains frequency and writes it to the
 * device. SetCaptureFrequencyAsync asks IPowerLineFrequency for the geo id's frequency and turns
 * it into "50Hz" or "60Hz". It then builds a two-entry parameter collection that also flags the
 * capture frequency as set, and SetParametersAsync sends it through IParamClientWrapper. Regions
 * with mixed 50/60 Hz give a null collection, so the device is not contacted and only a log line
 * is written.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private
{
    class CaptureFrequencyService : ICaptureFrequencyService
    {
        const string Frequency50Hz = "50Hz";
        const string Frequency60Hz = "60Hz";
        const string Yes = "yes";

        readonly IParamClientWrapper paramClientWrapper;
        readonly IPowerLineFrequency powerLineFrequency;

        public CaptureFrequencyService(IParamClientWrapper paramClientWrapper, IPowerLineFrequency powerLineFrequency)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.powerLineFrequency = powerLineFrequency;
        }

        public Task SetCaptureFrequencyAsync(Devices.Device device, int geoId)
        {
            var parameters = GetSetCaptureFrequencyParameters(geoId);
            return SetParametersAsync(device, parameters);
        }

        NameValueCollection GetSetCaptureFrequencyParameters(int geoId)
        {
            var captureFrequencyString = GetCaptureFrequencyAsString(powerLineFrequency.GetFrequency(geoId));
            
            Log.Info(captureFrequencyString == null
                ? $"CaptureFrequency not set: Region (geo id: {geoId}) with mixed AC frequency"
                : $"CaptureFrequency will be set to: {captureFrequencyString}");

            // Null stands for "leave the camera unchanged" and is what SetParametersAsync tests
            // for. Otherwise both parameters travel in one collection, so the set flag and the
            // value go out in the same write.
            return captureFrequencyString == null
                ? null
                : new NameValueCollection
                {
                    {Axis.Vapix.Parameters.System.CaptureFrequencySet, Yes},
                    {ImageSource.I().CaptureFrequency, captureFrequencyString}
                };
        }

        static string GetCaptureFrequencyAsString(RegionFrequency frequency)
        {
            switch (frequency)
            {
                case RegionFrequency.AC50Hz:
                    return Frequency50Hz;

                case RegionFrequency.AC60Hz:
                    return Frequency60Hz;

                case RegionFrequency.AC50And60Hz:
                    return null;
            }

            // Any enum value not listed above ends here with a failure instead of falling back to
            // a default string.
            throw Asserter.FailException("Unknown capture frequency enum value");
        }

        async Task SetParametersAsync(Devices.Device device, NameValueCollection parameters)
        {
            if (parameters == null)
            {
                Log.Info($"Capture frequency not set on {device}.");
                return;
            }

            Log.Info($"Setting capture frequency on {device}.");

            // CancellationToken.None means this write cannot be cancelled once started.
            await paramClientWrapper.TrySetParametersAsync(device, parameters, CancellationToken.None);
        }
    }
}
