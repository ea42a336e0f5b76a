namespace NorraRia.Internal
{
    /// <summary>
    ///     Used for fetching Environment information for various environments set by caller.
    /// </summary>
    public interface IEnvironmentProvider
    {
        /// <summary>
        ///     Get base TELVONEX Connect Service endpoint address based on environment
        /// </summary>
        string BaseAddress { get; }
    }
}
