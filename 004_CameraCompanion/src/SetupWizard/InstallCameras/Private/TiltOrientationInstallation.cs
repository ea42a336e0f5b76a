/*
 * Writes a camera's chosen mounting tilt through VAPIX parameters during installation.
 * SetTiltOrientationAsync returns early for NotApplicable. Otherwise it maps the enum to a degree
 * string with TiltToParameter, writes it together with the orientation-set flag in a single
 * parameter call, and then waits a fixed ten seconds through the delay service.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using static Axis.Vapix.Parameters.ImageSource;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.Wrappers.Vapix.Param;
using static Axis.Vapix.Parameters.System;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class TiltOrientationInstallation : ITiltOrientationInstallation
    {
        /// <summary>
        /// This pause runs only after a successful parameter write, so callers of
        /// SetTiltOrientationAsync continue at least ten seconds later.
        /// </summary>
        private static readonly TimeSpan TimeForTiltOrientationChangesToBeApplied = TimeSpan.FromSeconds(10);

        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IDelayService delayService;

        public TiltOrientationInstallation(
            IParamClientWrapper paramClientWrapper,
            IDelayService delayService)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.delayService = delayService;
        }

        public async Task SetTiltOrientationAsync(InstallCamera camera)
        {
            // NotApplicable (what the picker leaves) means nothing was chosen: no parameters are
            // written and there is no wait.
            if (camera.TiltOrientation == TiltOrientation.NotApplicable)
            {
                return;
            }

            // Both parameters go in one SetParametersAsync call, and I(0) targets only image
            // source 0; for example, Ceiling sends "yes" and "-90".
            var parameters = new NameValueCollection
            {
                { CameraOrientationSet, "yes" },
                { I(0).CameraTiltOrientation, TiltToParameter(camera.TiltOrientation) }
            };

            // Passing default means this write cannot be cancelled. If it throws, the wait is
            // skipped and the exception reaches the caller.
            await this.paramClientWrapper.SetParametersAsync(camera.ToDevice(), parameters, default);
            await this.delayService.WaitAsync(TimeForTiltOrientationChangesToBeApplied);
        }

        /// <summary>
        /// Ceiling maps to -90, desk to 90 and wall to 0. Any other value, NotApplicable included, throws.
        /// </summary>
        private static string TiltToParameter(TiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case TiltOrientation.Ceiling:
                    return "-90";
                case TiltOrientation.Desk:
                    return "90";
                case TiltOrientation.Wall:
                    return "0";
                default:
                    throw Asserter.FailException("Unsupported tilt orientation {0}", tiltOrientation);
            }
        }
    }
}
