/*
 * Three fixed firmware retrieval statuses, each pairing a localized message with a message type:
 * an empty custom one, a warning for not being signed in, and an error when the server can't be
 * reached.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
	using CameraCompanion.Common.UI.Controls.Messages;
	using CameraCompanion.Properties;

	internal class EmptyStatus : IFirmwareRetrievalStatus
	{
		public string Message => string.Empty;

		public MessageType MessageType => MessageType.Custom;
	}

	internal class NoServerCredentialsStatus : IFirmwareRetrievalStatus
	{
		public string Message => Resources.FirmwareNotSignedIn;

		public MessageType MessageType => MessageType.Warning;
	}

	internal class ServerErrorStatus : IFirmwareRetrievalStatus
	{
		public string Message => Resources.FirmwareUnableToConnectToServer;

		public MessageType MessageType => MessageType.Error;
	}
}
