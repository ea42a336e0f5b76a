// Stand-in for the maker's Axis.Vapix.ActionRules API: a named schedule of a device, defined as
// RFC 5545 calendar text.
namespace Axis.Vapix.ActionRules.Schedules
{
    public class Schedule
    {
        public Schedule(string id, string name, string scheduleDefinition)
        {
            Id = id;
            Name = name;
            ScheduleDefinition = scheduleDefinition;
        }

        public string Id { get; }

        public string Name { get; }

        public string ScheduleDefinition { get; }
    }
}
