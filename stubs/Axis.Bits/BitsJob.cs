// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: a download job. Resume fetches each
// remote file (http/https through WebClient, file paths by copy) into a temporary file beside the
// local name; as with BITS, the local files appear only on Complete.
namespace Axis.Bits
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    public class BitsJob : IBitsJob
    {
        private const string TemporarySuffix = ".bitstmp";
        private readonly List<BitsFileInfo> files = new List<BitsFileInfo>();
        private readonly Action<BitsJob> remove;
        private readonly object sync = new object();

        internal BitsJob(string displayName, Action<BitsJob> remove)
        {
            DisplayName = displayName;
            this.remove = remove;
            State = JobState.Suspended;
        }

        public event EventHandler JobTransferred;

        public event EventHandler<JobErrorNotificationEventArgs> JobError;

        public string DisplayName { get; }

        public JobState State { get; private set; }

        public IReadOnlyList<BitsFileInfo> Files
        {
            get { lock (sync) return files.ToList(); }
        }

        public void AddFile(BitsFileInfo file)
        {
            lock (sync)
            {
                RequireState(JobState.Suspended);
                files.Add(file);
            }
        }

        public void Resume()
        {
            lock (sync)
            {
                if (State == JobState.Transferring || State == JobState.Transferred)
                {
                    return;
                }

                RequireState(JobState.Suspended, JobState.Error, JobState.TransientError);
                if (files.Count == 0)
                {
                    throw new BitsException("The job has no files.");
                }

                State = JobState.Transferring;
            }

            Task.Run(() => Transfer());
        }

        public void Complete()
        {
            lock (sync)
            {
                RequireState(JobState.Transferred);
                foreach (var file in files)
                {
                    if (File.Exists(file.LocalName))
                    {
                        File.Delete(file.LocalName);
                    }

                    File.Move(file.LocalName + TemporarySuffix, file.LocalName);
                }

                State = JobState.Acknowledged;
            }

            remove(this);
        }

        public void Cancel()
        {
            lock (sync)
            {
                RequireState(JobState.Suspended, JobState.Error, JobState.TransientError, JobState.Transferring, JobState.Transferred, JobState.Queued, JobState.Connecting);
                foreach (var file in files)
                {
                    File.Delete(file.LocalName + TemporarySuffix);
                }

                State = JobState.Cancelled;
            }

            remove(this);
        }

        private void Transfer()
        {
            try
            {
                foreach (var file in Files)
                {
                    var temporary = file.LocalName + TemporarySuffix;
                    var remote = new Uri(file.RemoteName, UriKind.RelativeOrAbsolute);
                    if (remote.IsAbsoluteUri && (remote.Scheme == Uri.UriSchemeHttp || remote.Scheme == Uri.UriSchemeHttps))
                    {
                        using (var client = new WebClient())
                        {
                            client.DownloadFile(remote, temporary);
                        }
                    }
                    else
                    {
                        File.Copy(remote.IsAbsoluteUri ? remote.LocalPath : file.RemoteName, temporary, true);
                    }
                }
            }
            catch (Exception e) when (e is WebException || e is IOException || e is UnauthorizedAccessException || e is NotSupportedException)
            {
                lock (sync)
                {
                    if (State != JobState.Transferring)
                    {
                        return;
                    }

                    State = JobState.Error;
                }

                JobError?.Invoke(this, new JobErrorNotificationEventArgs(new BitsError(e)));
                return;
            }

            lock (sync)
            {
                if (State != JobState.Transferring)
                {
                    return;
                }

                State = JobState.Transferred;
            }

            JobTransferred?.Invoke(this, EventArgs.Empty);
        }

        private void RequireState(params JobState[] allowed)
        {
            if (!allowed.Contains(State))
            {
                throw new BitsException("The job is in state " + State + ".");
            }
        }
    }
}
