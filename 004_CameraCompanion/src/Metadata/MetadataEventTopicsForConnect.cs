namespace CameraCompanion.Metadata
{
	/// <summary>
	/// Topic strings the cloud uses to match device events. They must match the device's event
	/// names exactly.
	/// </summary>
	public static class MetadataEventTopicsForConnect
	{
		/// <summary>
		/// Event topic for door stations.
		/// </summary>
		public const string CallStateEventTopic = "[http://www.axis.com/2009/event/topics]:Call/State";

		/// <summary>
		/// Event topic for door stations.
		/// </summary>
		public const string CallStateChangeEventTopic = "[http://www.axis.com/2009/event/topics]:Call/StateChange";

		/// <summary>
		/// Event topic for Video motion detection used by ACAP applications.
		/// </summary>
		public const string VmdTopic = "[http://www.onvif.org/ver10/topics]:VideoAnalytics/[http://www.axis.com/2009/event/topics]:MotionDetection";

		/// <summary>
		///Event topic for Video motion detection used by ACAP applications.
		/// </summary>
		public const string Vmd2Topic = "[http://www.onvif.org/ver10/topics]:RuleEngine/[http://www.axis.com/2009/event/topics]:VideoMotionDetection/motion";

		/// <summary>
		///Event topic for Video motion detection used by ACAP applications.
		/// </summary>
		public const string Vmd3TopicFormat = "[http://www.onvif.org/ver10/topics]:RuleEngine/[http://www.axis.com/2009/event/topics]:VMD3/vmd3_video_{0}";

		/// <summary>
		///Event topic for Video motion detection for PIRM devices.
		/// </summary>
		public const string PirTopic = "[http://www.onvif.org/ver10/topics]:Device/[http://www.axis.com/2009/event/topics]:Sensor/PIR";

		/// <summary>
		/// Event topic for detected motion in any profile.
		/// </summary>
		public const string Vmd4AnyProfileTopic = "[http://www.axis.com/2009/event/topics]:CameraApplicationPlatform/VMD/Camera1ProfileANY";
	}
}
