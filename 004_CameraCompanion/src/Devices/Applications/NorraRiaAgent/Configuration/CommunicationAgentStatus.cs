namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
	/// <summary>
	/// This enum describes the status of a communication agent which can be either one of "Connected"
	/// and "Disconnected".
	/// </summary>
	public enum CommunicationAgentStatus
	{
		/// <summary>
		/// Undefined status.
		/// </summary>
		Unknown,

		/// <summary>
		/// The agent status is "Disconnected" meaning that it lost connection to Connect.
		/// </summary>
		Disconnected,

		/// <summary>
		/// The agent status is "Connected" meaning that there is a connection between
		/// Connect and the agent.
		/// </summary>
		Connected,
	}
}
