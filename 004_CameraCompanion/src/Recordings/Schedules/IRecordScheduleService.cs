using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Recordings.Schedules;

/// <summary>
/// Device-side recording schedules. Schedules are addressed by the string id that
/// AddRecordScheduleAsync returns, and that id is what RemoveRecordScheduleAsync expects.
/// </summary>
public interface IRecordScheduleService
{
    /// <summary>
    /// Lists all recording schedules
    /// </summary>
    public Task<IList<WeeklySchedule>> ListRecordSchedulesAsync(Device device, CancellationToken ct);

    /// <summary>
    /// Add a recording schedule
    /// </summary>
    public Task<string> AddRecordScheduleAsync(Device device, WeeklySchedule schedule);

    /// <summary>
    /// Remove a schedule
    /// </summary>
    Task RemoveRecordScheduleAsync(Device device, string scheduleId);

    /// <summary>
    /// Gets the schedule Id's for all other video sources 
    /// that are recording the camera at the moment, if any.
    /// </summary>
    /// <param name="onDevice">The device on which the application is installed.</param>
    /// <param name="camera">The VIRTUAL camera being recorded.</param>
    public Task<IEnumerable<string>> GetOtherVideoSourcesActiveScheduleIdsAsync(Device onDevice, Camera camera,
        CancellationToken ct);
}
