/*
 * Treats two wizard cameras as equal when both serial number and video source index match, so each
 * video source of one device stays distinct in sets and lookups.
 */
using System.Collections.Generic;
using CameraCompanion.Devices;

namespace CameraCompanion.SetupWizard
{
    public class WizardCameraComparer : IEqualityComparer<WizardCamera>
    {
        public bool Equals(WizardCamera x, WizardCamera y)
        {
            return x?.SerialNumber == y?.SerialNumber && x?.VideoSourceIndex == y?.VideoSourceIndex;
        }

        public int GetHashCode(WizardCamera obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // Multiplication binds before XOR, so the serial hash is scaled and then mixed with
            // the index.
            return obj.SerialNumber.GetHashCode() * 397 ^ (int)obj.VideoSourceIndex;
        }
    }
}
