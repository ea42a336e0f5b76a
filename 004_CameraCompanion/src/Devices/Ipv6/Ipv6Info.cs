/*
 * Immutable pair of IPv6 status and address. The address may be empty but never null, and the
 * parameterless constructor and Unknown both give Unknown status with an empty address.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Ipv6
{
	public class Ipv6Info
	{
		public Ipv6Info() : this(Ipv6Status.Unknown, String.Empty)
		{
		}

		public Ipv6Info(Ipv6Status ipv6Status, string ipv6Address)
		{
			Parameter.RequiresNotNull(ipv6Address);

			Ipv6Status = ipv6Status;
			Ipv6Address = ipv6Address;
		}

		public Ipv6Status Ipv6Status { get; }
		public string Ipv6Address { get; }

		/// <summary>
		/// Each read creates a new instance.
		/// </summary>
		public static Ipv6Info Unknown => new Ipv6Info(Ipv6Status.Unknown, String.Empty);
	}
}
