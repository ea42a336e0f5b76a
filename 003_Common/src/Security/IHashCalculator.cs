namespace Common.Security
{
    /// <summary>
    /// Generates a hash value from the data.
    /// </summary>
    public interface IHashCalculator
    {
        /// <summary>
        /// Computes a hash from the data using an underlying algorithm.
        /// </summary>
        /// <param name="data">Data to be hashed.</param>
        /// <returns>A hash value computed from the data.</returns>
        string ComputeHash(string data);
    }
}
