namespace CameraCompanion.NorraRia.Devices.Events
{
	/// <summary>
	/// Defines the type of device event, each type of event is mapped to a certain number of topics, @see <see cref="Private.EventTopicProvider"/>.
	/// </summary>
	public enum DeviceEvent
	{
		/// <summary>
		/// Expands to the fixed motion topics plus one topic for each video source.
		/// </summary>
		Vmd,
		DoorStation
	}
}
