namespace Telvonex.Firmware.FirmwareInfo
{
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    /// <summary>
    /// A hardware Id.
    /// </summary>
    public class HardwareId : System.IEquatable<HardwareId>
    {
        /// <summary>
        /// Dot separator in e.g. "UDBL.2".
        /// </summary>
        private const char Dot = '.';
        private readonly string hardwareId;

        /// <summary>
        /// Create a new instance of <see cref="HardwareId"/>.
        /// </summary>
        /// <param name="hardwareId">The Hardware Id this instance will hold.</param>
        public HardwareId(string hardwareId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hardwareId, nameof(hardwareId));
            // The stored id is always upper-case invariant, so "udbl.2" and "UDBL.2" end up equal.
            // Mixed-case input is accepted but logged.
            if (hardwareId.Equals(hardwareId.ToUpperInvariant()))
            {
                this.hardwareId = hardwareId;
                return;
            }

            Log.Warn("Hardware identifier shall be upper case. Found {0}.", hardwareId);
            this.hardwareId = hardwareId.ToUpperInvariant();
        }

        /// <summary>
        /// Returns true if this hardware identifier is a primary identifier, i.e. has no dot.
        /// </summary>
        public bool IsPrimary
        {
            get
            {
                // Only ids with no dot anywhere are primary.
                return this.hardwareId.IndexOf(Dot) == -1;
            }
        }

        /// <summary>
        /// Return the primary identifier, e.g. "DUCC.2" -> "DUCC"
        /// </summary>
        public HardwareId GetPrimary()
        {
            // -1 for a primary id, but only used when there is a dot, e.g. "DUCC.2" gives 4 and
            // the substring "DUCC".
            int index = this.hardwareId.IndexOf(Dot);

            return new HardwareId(this.IsPrimary ? this.hardwareId : this.hardwareId.Substring(0, index));
        }

        /// <summary>
        /// Compare if the primary hardware id is equal between one identifier and an other.
        /// </summary>
        /// <remarks>
        /// Use this to compare if this identifier matches an other this instance might include a revision suffix.
        /// </remarks>
        /// <param name="otherHardwareId">The identifier to compare with.</param>
        /// <returns><code>true</code> if the primary identifiers are the same</returns>
        public bool IsPrimaryIdEqual(HardwareId otherHardwareId)
        {
            Parameter.RequiresNotNull(otherHardwareId, nameof(otherHardwareId));
            // Both sides are reduced to their primary, so "DUCC.2" matches "DUCC" and "DUCC.3".
            return this.GetPrimary().hardwareId == otherHardwareId.GetPrimary().hardwareId;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashes the same normalized string that Equals compares, so equal ids give equal
            // hashes.
            return this.hardwareId.GetHashCode();
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as HardwareId);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.hardwareId;
        }

        /// <summary>
        /// Check for equality.
        /// </summary>
        /// <param name="other">The id to compare to.</param>
        /// <returns><code>true</code> if the strings are identical (case sensitive)</returns>
        public bool Equals(HardwareId other)
        {
            // other != null goes through the overloaded operator, which reaches object.Equals with
            // a null argument and returns without calling back into this method.
            return other != null && other.hardwareId == this.hardwareId;
        }

        /// <summary>
        /// Check for equality.
        /// </summary>
        /// <param name="first">The id to compare to.</param>
        /// <param name="second">Id to compare with.</param>
        /// <returns><code>true</code> if both ids are null, or <see cref="Equals(HardwareId)"/> returns true</returns>
        public static bool operator ==(HardwareId first, HardwareId second)
        {
            // object.Equals gives true for two nulls and false for one null, otherwise it calls
            // the virtual Equals. Using == on the operands here would call this operator again.
            return object.Equals(first, second);
        }

        /// <summary>
        /// Check for in-equality.
        /// </summary>
        /// <param name="first">The id to compare to.</param>
        /// <param name="second">Id to compare with.</param>
        /// <returns>The opposite of <code>operator==</code></returns>
        public static bool operator !=(HardwareId first, HardwareId second)
        {
            return !(first == second);
        }
    }
}
