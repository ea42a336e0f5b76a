/*
 * Chooses how the outcome of a snapshot is presented. A failure always maps to the message box
 * presenter. A success maps either to opening the snapshot folder or to an in-view indication,
 * depending on the open-folder setting, which is read on each request. Presenters come from
 * injected factories that are invoked on every call.
 */
using Axis.UI.Mvvm;
using Common.Settings;
using System;

namespace CameraCompanion.Media.Snapshot.Result.Private
{
    class SnapshotResultService : ISnapshotResultService
    {
        /// <summary>
        /// The failed and successful factories take the view model that will host the result; the
        /// folder factory needs none.
        /// </summary>
        private readonly Func<IViewModelBase, SnapshotFailedPresenter> snapshotFailedProvider;
        private readonly Func<SnapshotFolderPresenter> snapshotFolderProvider;
        private readonly IOpenSnapshotFolderSetting openSnapshotFolderSetting;
        private readonly Func<ISnapshotVisualizerViewModel, SnapshotSuccessfulPresenter> snapshotSuccessfulProvider;

        public SnapshotResultService(Func<ISnapshotVisualizerViewModel, SnapshotSuccessfulPresenter> snapshotSuccessfulProvider, 
                                     Func<IViewModelBase, SnapshotFailedPresenter> snapshotFailedProvider, 
                                     Func<SnapshotFolderPresenter> snapshotFolderProvider, 
                                     IOpenSnapshotFolderSetting openSnapshotFolderSetting)
        {
            this.snapshotSuccessfulProvider = snapshotSuccessfulProvider;
            this.snapshotFailedProvider = snapshotFailedProvider;
            this.snapshotFolderProvider = snapshotFolderProvider;
            this.openSnapshotFolderSetting = openSnapshotFolderSetting;
        }

        public ISnapshotResultPresenter GetPresenter(ISnapshotVisualizerViewModel viewModel, bool isSuccessfullyTaken)
        {
            if (isSuccessfullyTaken)
            {
                return GetSuccessfullyTakenPresenter(viewModel);
            }

            // The visualizer view model is handed over as the message box host, which relies on it
            // also being an IViewModelBase.
            return snapshotFailedProvider(viewModel);
        }

        private ISnapshotResultPresenter GetSuccessfullyTakenPresenter(ISnapshotVisualizerViewModel viewModel)
        {
            // When the setting is true, the folder presenter wins and the view model gets no
            // in-view indication.
            if (ShouldOpenSnapshotFolder())
            {
                return snapshotFolderProvider();
            }

            return snapshotSuccessfulProvider(viewModel);
        }

        private bool ShouldOpenSnapshotFolder() => openSnapshotFolderSetting.Value;
    }
}
