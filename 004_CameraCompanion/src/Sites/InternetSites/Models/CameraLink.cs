/*
 * Holds an immutable camera link made of a serial number, a link type and an info text, compares
 * links by all three values, and converts them to CameraLinkSerializable for XML storage.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Models
{
	public class CameraLink : IEquatable<CameraLink>
	{
		#region Construction

		public CameraLink(string serialNumber, string linkType, string info)
		{
			Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
			Parameter.RequiresNotNullOrWhiteSpace(linkType);

			SerialNumber = serialNumber;
			LinkType = linkType;
			
			// A null info becomes an empty string, so equality, hashing and the serialized form
			// see empty text rather than null for this field.
			Info = info ?? string.Empty;
		}

		#endregion

		#region Implementation of IEquatable<CameraLink>

		public bool Equals(CameraLink other)
		{
			if (other == null) {
				return false;
			}

			if (ReferenceEquals(this, other)) {
				return true;
			}

			return string.Equals(SerialNumber, other.SerialNumber)
			       && string.Equals(LinkType, other.LinkType)
			       && string.Equals(Info, other.Info);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) {
				return false;
			}

			if (ReferenceEquals(this, obj)) {
				return true;
			}

			// The exact runtime type must match, so an instance of a derived class never equals a
			// plain CameraLink, even with the same three values.
			if (obj.GetType() != GetType()) {
				return false;
			}

			return Equals((CameraLink)obj);
		}

		public override int GetHashCode()
		{
			// Combines the same three fields that Equals compares, so equal links hash alike;
			// unchecked lets the multiply by 397 wrap around on overflow.
			unchecked
			{
				int hashCode = (SerialNumber?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (LinkType?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (Info?.GetHashCode() ?? 0);
				return hashCode;
			}
		}

		#endregion

		#region Operations
		
		public CameraLinkSerializable ToSerializable()
		{
			return new CameraLinkSerializable {
							SerialNumber = SerialNumber,
							Info = Info,
							LinkType = LinkType
						};
		}

		#endregion

		#region Properties

		public string SerialNumber { get; }

		public string LinkType { get; }

		public string Info { get; }

		#endregion
	}
}
