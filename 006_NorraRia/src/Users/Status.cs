using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorraRia.Users
{
	/// <summary>
	/// Statuses are read and written as their names, so renaming a member changes the wire format.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum Status
	{
		/// <summary>
		/// Unknown is the default.
		/// It protects developer against introducing new statuses
		/// without updating client. 
		/// Developer can provide proper status flow if this needed.
		/// </summary>
		Unknown = 0,

		Pending = 1,

		Deleted = 2,

		Active = 3,

		Declined = 4,
	}
}
