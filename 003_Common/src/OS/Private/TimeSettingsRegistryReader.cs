/*
 * Reports whether Windows adjusts the clock for daylight saving time. It reads
 * DisableAutoDaylightTimeSet under the local machine time zone key.
 */
namespace Common.OS.Private
{
  internal class TimeSettingsRegistryReader : ITimeSettingsRegistryReader
  {
    private const string TimeZoneInformationKey = "SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation";
    private const string DisableAutoDaylightSubKey = "DisableAutoDaylightTimeSet";
    private const int IsEnabled = 0;
    private readonly IRegistryReader registryReader;

    public TimeSettingsRegistryReader(IRegistryReader registryReader)
    {
      this.registryReader = registryReader;
    }

    public bool IsAutomaticallyAdjustClockForDstEnabled()
    {
      int? value = registryReader.ReadLocalMachine(TimeZoneInformationKey, DisableAutoDaylightSubKey) as int?;
      // A missing or non-integer value counts as enabled, as does 0; any other number, such as 1,
      // gives false.
      return value == null || value == IsEnabled;
    }
  }
}
