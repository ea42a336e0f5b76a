/*
 * Models one step in the install progress list. A step has a ProgressStepStatus (not started,
 * skipped, ongoing or done), the InstallationStatus it tracks, progress text, and firmware
 * download megabytes with a visibility and a skip command.
 */
using System.Windows;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.SetupWizard.Finish;

internal enum ProgressStepStatus
{
    NotStarted = 0,
    Skipped = 1,
    Ongoing = 2,
    Done = 3
}

internal interface IProgressStep : IViewModelBase
{
    ICommand SkipDownloadCommand { get; }
    string ProgressText { get; }
    ProgressStepStatus Status { get; set; }
    InstallationStatus InstallationStatus { get; }
    double TotalMegabytes { get; set; }
    Visibility FirmwareDownloadVisibility { get; }
    double DownloadedMegabytes { get; set; }
}
