namespace CameraCompanion.NorraRia
{
	/// <summary>
	/// Builds and recognises cloud addresses for devices reached through NorraRia.
	/// </summary>
	public interface INorraRiaDeviceAddressService
	{
		string GetDeviceAddress(string deviceId);

		bool IsNorraRiaAddress(string address);
	}
}
