/*
 * Downloads one remote file to a local path through a BITS job of the current user, and returns
 * true only when that job's transfer is completed. DownloadFileAsync checks the arguments and
 * turns a BitsException into false. TryDownloadFileAsync first reuses a job whose display name,
 * remote path and local path all match, or creates a new one. A job that is already transferred is
 * completed at once; otherwise handlers for transfer and error are attached before the job
 * resumes, and a TaskCompletionSource task is returned. CompleteJob serves both success paths.
 */
namespace Common.FileDownload.Private
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Axis.Bits;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    [SingleInstance]
    internal class BackgroundDownloader : IBackgroundDownloader
    {
        /// <summary>
        /// Lazy defers creating the jobs manager until GetJob or GetOrCreateDownloadJob first reads
        /// Value.
        /// </summary>
        private readonly Lazy<IBitsJobsManager> bitsJobsManager;

        public BackgroundDownloader(Lazy<IBitsJobsManager> bitsJobsManager)
        {
            this.bitsJobsManager = bitsJobsManager;
        }

        public async Task<bool> DownloadFileAsync(string jobDisplayName, string remotePath, string localPath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(remotePath, nameof(remotePath));
            Parameter.RequiresNotNullOrWhiteSpace(localPath, nameof(localPath));

            Log.Info($"Download requested from {remotePath} to {localPath}");

            try
            {
                // Only exceptions thrown while finding, creating or resuming the job are caught
                // here; a failure reported later through JobError reaches the caller as a false
                // result instead.
                return await TryDownloadFileAsync(jobDisplayName, remotePath, localPath);
            }
            catch (BitsException e)
            {
                Log.Warn($"Download failed. COM error: {e}");
                return false;
            }
        }

        private Task<bool> TryDownloadFileAsync(string jobDisplayName, string remotePath, string localPath)
        {
            var downloadJob = GetOrCreateDownloadJob(jobDisplayName, remotePath, localPath);

            // A matching job from an earlier request may already hold the file, and then no
            // transfer event would fire, so it is completed directly.
            if (downloadJob.State == JobState.Transferred)
            {
                Log.Info("File already transferred");
                return Task.FromResult(CompleteJob(downloadJob));
            }

            var tcs = new TaskCompletionSource<bool>();

            downloadJob.JobTransferred += (s, e) =>
            {
                Log.Info($"Finished downloading {localPath}");
                tcs.SetResult(CompleteJob(downloadJob));
            };

            downloadJob.JobError += (s, e) =>
            {
                try
                {
                    Log.Warn($"Error downloading file {remotePath} to {localPath}. {e.Error}");
                    downloadJob.Cancel();
                }
                catch (BitsException ex)
                {
                    Log.Warn(ex);
                }

                // This is set even when Cancel threw, so an awaiting caller still ends with false
                // after a job error.
                tcs.SetResult(false);
            };

            // Resume comes after both handlers are attached so a quick transfer or error cannot be
            // missed; the returned task ends only when one of them fires.
            downloadJob.Resume();

            return tcs.Task;
        }

        private IBitsJob GetOrCreateDownloadJob(string jobDisplayName, string remotePath, string localPath)
        {
            var job = GetJob(jobDisplayName, remotePath, localPath);

            if (job == null)
            {
                job = bitsJobsManager.Value.CreateJob(jobDisplayName, JobType.Download);
                job.AddFile(new BitsFileInfo(remotePath, localPath));
            }

            return job;
        }

        private IBitsJob GetJob(string jobDisplayName, string remotePath, string localPath)
        {
            try
            {
                // A job is reused only if one of its files matches both the remote and the local
                // path; a job that merely shares the display name is ignored.
                var job = bitsJobsManager.Value
                                         .GetJobs(JobOwner.CurrentUser)
                                         .Where(bitsJob => bitsJob.DisplayName == jobDisplayName)
                                         .SelectMany(bitsJob => bitsJob.Files, (bitsJob, bitsFile) => new { bitsJob, bitsFile })
                                         .Where(t => t.bitsFile.RemoteName == remotePath && t.bitsFile.LocalName == localPath)
                                         .Select(t => t.bitsJob)
                                         .FirstOrDefault();

                // A job in the error state is cancelled and treated as not found, so
                // GetOrCreateDownloadJob starts a new one.
                if (job != null && job.State == JobState.Error)
                {
                    job.Cancel();
                    return null;
                }

                return job;
            }
            catch (BitsException ex)
            {
                Log.Warn($"Error when finding ongoing BITS jobs. A new job will be created. Error: {ex}");
            }

            return null;
        }

        private static bool CompleteJob(IBitsJob job)
        {
            try
            {
                // If Complete fails, the job is cancelled so it is not left pending, and false is
                // returned; a failing Cancel is only logged.
                job.Complete();
                return true;
            }
            catch (BitsException ex)
            {
                Log.Warn($"Error completing, {ex}");

                try
                {
                    job.Cancel();
                }
                catch (BitsException exundo)
                {
                    Log.Warn($"Error canceling, {exundo}");
                }

                return false;
            }
        }
    }
}
