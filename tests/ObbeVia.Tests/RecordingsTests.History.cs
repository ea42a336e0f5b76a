namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using Axis.Vapix;
    using Axis.Vapix.ActionRules;
    using Axis.Vapix.ActionRules.Actions.V1;
    using Axis.Vapix.Simulation;

    /// <summary>
    /// A recording past for the simulated camera: the motion recording rule on its SD card was added three days ago, two minutes past
    /// ten (its clock is set back while it takes the rule), so its clips (one every ten minutes) stay within the hours. On a recorder, the rule records the camera named;
    /// on a camera of several views, the view named (camera=N, 1-based, as the wizard's rule of that view). Gives the rule's id.
    /// </summary>
    internal static class RecordingHistory
    {
        public static string Motion(string address, string password = "pass", string camera = null, int? view = null)
        {
            var since = DateTime.UtcNow.AddDays(-3);
            since = new DateTime(since.Ticks - (since.Ticks % TimeSpan.FromMinutes(10).Ticks), DateTimeKind.Utc).AddMinutes(2);
            var device = SimulatedDevices.TryFind(address);
            var rule = new ActionRule("ACC_Motion" + view, true, new RecordToLocalStorage("ACC_MotionAction", "device=" + (camera ?? device.SerialNumber) + (view == null ? null : "&camera=" + view), 5000, 30000, true, "SD_DISK"),
                conditions: new List<EventDescription> { new EventDescription("tns1:VideoAnalytics/tnsaxis:MotionDetection") });
            device.ClockOffset = since - DateTime.UtcNow;
            new ActionRuleClient().AddActionRuleAsync(new VapixDevice(address, 80, new NetworkCredential("root", password)), rule, CancellationToken.None).Wait();
            device.ClockOffset = TimeSpan.Zero;
            return rule.Id;
        }
    }
}
