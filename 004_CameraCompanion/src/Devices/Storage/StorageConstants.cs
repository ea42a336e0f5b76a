/*
 * Shared storage constants: a disk id, a volume id prefix, day limits and a size divider.
 */
namespace CameraCompanion.Devices.Storage
{
	public static class StorageConstants
	{
		public const string DiskIdHddDisk = "HDD_DISK";
		public const string AcrStorageVolumeIdPrefix = "storage_";
		public const int MaxNumberOfDaysAllowedValue = 7000;
		/// <summary>
		/// Dividing a kilobyte count by 1,000,000 gives decimal gigabytes, so 64,000,000 KB becomes
		/// 64.
		/// </summary>
		public const int GigabyteDivider = 1000000;
		/// <summary>
		/// The default of 30 days lies well inside the 7000-day maximum.
		/// </summary>
		public const int DefaultMaxNumberOfDaysAllowedValue = 30;
	}
}
