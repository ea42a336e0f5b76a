/*
 * View-model types for reporting installation progress. ProgressStepParameters carries the text,
 * status id and skip command, and ProgressStep copies them in its constructor and starts with
 * NotStarted status. After that, ProgressStep exposes its status and download sizes through
 * change-notifying properties. FirmwareProgress pairs a model string with its download progress.
 */
using Axis.UI.Mvvm;
using Axis.Web.Net;
using CameraCompanion.SetupWizard.InstallCameras;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.SetupWizard.Finish
{
    internal class FirmwareProgress
    {
        public FirmwareProgress(string model)
        {
            Model = model;
        }

        public string Model { get; private set; }

        public DownloadTaskProgress DownloadInfo { get; set; }
    }

    internal class ProgressStep : ViewModelBase, IProgressStep
    {
        public ProgressStep(ProgressStepParameters parameters)
        {
            SkipDownloadCommand = parameters.SkipDownloadCommand;
            ProgressText = parameters.ProgressText;
            Status = ProgressStepStatus.NotStarted;
            InstallationStatus = parameters.Id;
        }

        public ICommand SkipDownloadCommand { get; }

        public string ProgressText { get; }

        public ProgressStepStatus Status
        {
            get => Get<ProgressStepStatus>();
            set => Set(value);
        }

        public InstallationStatus InstallationStatus { get; }

        public double TotalMegabytes
        {
            get => Get<double>();
            set
            {
                Set(value);
                // Notifying every property also refreshes FirmwareDownloadVisibility, which is
                // computed and has no setter, so Set alone would never raise a change for it.
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility FirmwareDownloadVisibility
        {
            get
            {
                // A value above zero in either field shows the download area. For example, 0 total
                // and 0 downloaded collapses it, while 0 total and 1.5 downloaded shows it.
                if (TotalMegabytes > 0d || DownloadedMegabytes > 0d)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public double DownloadedMegabytes
        {
            get => Get<double>();
            set
            {
                Set(value);
                // This is the same full refresh as TotalMegabytes, so visibility tracks changes to
                // either value.
                NotifyAllPropertiesChanged();
            }
        }
    }

    internal class ProgressStepParameters
    {
        public ProgressStepParameters(string progressText, InstallationStatus id, RelayCommand skipDownloadCommand)
        {
            SkipDownloadCommand = skipDownloadCommand;
            ProgressText = progressText;
            Id = id;
        }

        public string ProgressText { get; private set; }

        public InstallationStatus Id { get; private set; }

        public RelayCommand SkipDownloadCommand { get; private set; }
    }
}
