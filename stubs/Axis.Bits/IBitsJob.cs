// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: a transfer job.
namespace Axis.Bits
{
    using System;
    using System.Collections.Generic;

    public interface IBitsJob
    {
        event EventHandler JobTransferred;

        event EventHandler<JobErrorNotificationEventArgs> JobError;

        string DisplayName { get; }

        JobState State { get; }

        IReadOnlyList<BitsFileInfo> Files { get; }

        void AddFile(BitsFileInfo file);

        void Resume();

        void Complete();

        void Cancel();
    }
}
