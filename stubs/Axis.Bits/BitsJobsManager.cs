// Stand-in for the maker's Axis.Bits wrapper of Windows BITS. Jobs live in this process only (BITS
// keeps them across runs); they are listed until completed or cancelled.
namespace Axis.Bits
{
    using System.Collections.Generic;
    using System.Linq;

    public class BitsJobsManager : IBitsJobsManager
    {
        private readonly List<BitsJob> jobs = new List<BitsJob>();

        public IBitsJob CreateJob(string displayName, JobType jobType)
        {
            if (jobType != JobType.Download)
            {
                throw new BitsException("Only download jobs are supported.");
            }

            var job = new BitsJob(displayName, Remove);
            lock (jobs)
            {
                jobs.Add(job);
            }

            return job;
        }

        public IEnumerable<IBitsJob> GetJobs(JobOwner owner)
        {
            lock (jobs)
            {
                return jobs.ToList();
            }
        }

        private void Remove(BitsJob job)
        {
            lock (jobs)
            {
                jobs.Remove(job);
            }
        }
    }
}
