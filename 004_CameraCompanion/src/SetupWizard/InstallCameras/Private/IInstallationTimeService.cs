/*
 * Two internal contracts: one gives a starting date and time for a camera serial number, the other
 * applies time to a camera being installed.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Wrappers.Vapix.DateAndTime;
using Common;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal interface IInstallationTimeService
    {
        Task<DateTime> GetInitialDateTimeAsync(string serialNumber);
    }

    internal interface ITimeInstallation
    {
        Task InstallTimeAsync(InstallCamera camera);
    }
}
