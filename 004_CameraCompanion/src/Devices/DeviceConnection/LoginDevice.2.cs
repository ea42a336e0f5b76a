namespace CameraCompanion.Devices.DeviceConnection
{
	using System.Globalization;
	using Axis.Core.Contracts;

	/// <summary>
	/// Represents camera used for login.
	/// </summary>
	public class LoginDevice
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LoginDevice"/> class.
		/// </summary>
		/// <param name="serialNumber">The serial number.</param>
		/// <param name="tunnel">An optional <see cref="TunnelInfo"/>.</param>
		public LoginDevice(string serialNumber, TunnelInfo tunnel = null)
		{
			serialNumber.RequiresNotNullOrWhiteSpace();
			this.SerialNumber = serialNumber;
			this.Tunnel = tunnel;
		}

		/// <summary>
		/// Gets the serial number.
		/// </summary>
		public string SerialNumber { get; }

		/// <summary>
		/// Gets an optional <see cref="TunnelInfo"/>.
		/// </summary>
		public TunnelInfo Tunnel { get; }

		/// <inheritdoc/>
		public override string ToString()
		{
			// With no tunnel, only the serial is printed; with one, " tunneled through: " and the
			// tunnel are appended.
			return string.Format(
				CultureInfo.InvariantCulture,
				"{0}{1}",
				this.SerialNumber,
				this.Tunnel != null ? $" tunneled through: {this.Tunnel}" : string.Empty);
		}
	}
}
