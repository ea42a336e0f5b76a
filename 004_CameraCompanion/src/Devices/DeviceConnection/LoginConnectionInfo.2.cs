namespace CameraCompanion.Devices.DeviceConnection
{
	using Axis.Core.Contracts;

	/// <summary>
	/// Represents a pair of camera and tunnel connection information
	/// </summary>
	public class LoginConnectionInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LoginConnectionInfo"/> class.
		/// </summary>
		/// <param name="cameraConnectionInfo">An <see cref="DeviceConnectionInfo"/>.</param>
		/// <param name="tunnelConnectionInfo">An <see cref="DeviceConnectionInfo"/>.</param>
		public LoginConnectionInfo(DeviceConnectionInfo cameraConnectionInfo, DeviceConnectionInfo tunnelConnectionInfo = null)
		{
			cameraConnectionInfo.RequiresNotNull();
			// A tunnel connection is required exactly when the camera connection has a tunnel, and
			// must be null otherwise.
			if (cameraConnectionInfo.Tunnel != null)
			{
				tunnelConnectionInfo.RequiresNotNull();
			}
			else
			{
				Axis.Core.Contracts.Parameter.Requires(tunnelConnectionInfo == null);
			}

			this.TunnelConnectionInfo = tunnelConnectionInfo;
			this.CameraConnectionInfo = cameraConnectionInfo;
		}

		/// <summary>
		/// Gets the serial number.
		/// </summary>
		public string SerialNumber => this.CameraConnectionInfo.SerialNumber;

		/// <summary>
		/// Gets the camera <see cref="DeviceConnectionInfo"/>.
		/// </summary>
		public DeviceConnectionInfo CameraConnectionInfo { get; }

		/// <summary>
		/// Gets the tunnel <see cref="DeviceConnectionInfo"/>.
		/// </summary>
		public DeviceConnectionInfo TunnelConnectionInfo { get; }

		/// <inheritdoc/>
		public override string ToString()
		{
			// The tunnel part is left out, so two logins that differ only by tunnel print the
			// same.
			return this.CameraConnectionInfo.ToString();
		}
	}
}
