/*
 * Reports a saved snapshot by opening the folder that contains it through the OS shell.
 */
using Common.OS;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace CameraCompanion.Media.Snapshot.Result.Private
{
    class SnapshotFolderPresenter : ISnapshotResultPresenter
    {
        private readonly IShell shell;

        public SnapshotFolderPresenter(IShell shell)
        {
            this.shell = shell;
        }

        public void ShowResult(string snapshotPath)
        {
            var pathParams = Path.GetDirectoryName(snapshotPath);
            // The start task is not awaited; FailOnFaulted is attached to it, and an empty
            // argument string is passed.
            shell.StartAsync(pathParams, "", ProcessWindowStyle.Normal).FailOnFaulted();
        }
    }
}
