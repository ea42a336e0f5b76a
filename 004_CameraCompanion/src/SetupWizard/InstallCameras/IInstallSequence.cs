/*
 * Runs the setup sequence for cameras sharing a serial number with a password, reports status per
 * camera, and returns the install results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras;

public interface IInstallSequence
{
    Task<IEnumerable<CameraInstallResult>> SetupSequenceAsync(IEnumerable<InstallCamera> camerasSameSerial, string password,
                                                                     Action<InstallationStatus, InstallCamera> reportStatus);
}
