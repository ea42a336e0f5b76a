using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Simulation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Properties;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Storage (issue 11): which storage a camera records to, and how it is shown.</summary>
    public class StorageTests
    {
        /// <summary>
        /// A share the simulated recorder makes for a camera is known as a companion recorder share
        /// for that camera only, which is how the selected storage of a camera is marked as the recorder.
        /// </summary>
        [Fact]
        public async Task RecorderShareForACamera_IsKnownAsCompanionRecorderShareOfThatCameraOnly()
        {
            SimulatedDevices.Reset();
            var recorder = new VapixDevice("127.0.0.19", 80, new NetworkCredential("root", "pass"));
            var share = await new StorageClient().AddShareAsync(recorder, "ACCC8E000011", "Door", "secret", 1000, CancellationToken.None);
            var identifier = new NvrIdentifier();

            Assert.True(identifier.IsCompanionRecorderSharePath(share.SharePath, "ACCC8E000011"));
            Assert.False(identifier.IsCompanionRecorderSharePath(share.SharePath, "ACCC8E000012"));
            Assert.False(identifier.IsCompanionRecorderSharePath(@"\\nas\recordings", "ACCC8E000011"));
        }

        /// <summary>The age of the oldest recording is rounded to the largest unit that gives at least two.</summary>
        [Fact]
        public void OldestRecordingAge_IsRoundedToTheLargestUnitOfAtLeastTwo()
        {
            var helper = new OldestRecordingHelper(new Common.SystemServices.TimeSource());
            var now = DateTime.UtcNow;

            Assert.Equal(string.Format(Resources.OldestRecordingHelper_Days, 2), helper.GetOldestRecordingString(now.AddDays(-1.5)));
            Assert.Equal(string.Format(Resources.OldestRecordingHelper_Hours, 34), helper.GetOldestRecordingString(now.AddDays(-1.4)));
            Assert.Equal(Resources.OldestRecordingHelper_NotApplicable, helper.GetOldestRecordingString(now.AddHours(1)));
            Assert.Equal(Resources.OldestRecordingHelper_NotApplicable, helper.GetOldestRecordingString(null));
        }
    }
}
