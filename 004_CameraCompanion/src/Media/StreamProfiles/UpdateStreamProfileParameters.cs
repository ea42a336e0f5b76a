/*
 * Mutable settings for updating a camera's stream profiles: which profiles, which camera and
 * VapixCamera, the recorded-video provider device, and two switch flags.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using System.Collections.Generic;

namespace CameraCompanion.Media.StreamProfiles
{
    public class UpdateStreamProfileParameters
    {
        public IEnumerable<StreamProfile> StreamProfiles { get; set; }

        public Camera Camera { get; set; }

        public bool IsSwitchingLowActionRuleOnOrOff { get; set; }

        public bool IsMultistreamingEnabled { get; set; }

        public VapixCamera VapixCamera { get; set; }

        public Device RecordedVideoProvider { get; set; }
    }
}
