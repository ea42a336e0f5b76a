// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: creates and lists transfer jobs.
namespace Axis.Bits
{
    using System.Collections.Generic;
    using Axis.Core.DependencyInjection;

    [SingleInstance]
    public interface IBitsJobsManager
    {
        IBitsJob CreateJob(string displayName, JobType jobType);

        IEnumerable<IBitsJob> GetJobs(JobOwner owner);
    }
}
