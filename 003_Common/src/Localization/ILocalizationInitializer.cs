namespace Common.Localization
{
    using System.Threading;

    /// <summary>
    /// Interface for a service that initializes a thread with current culture.
    /// </summary>
    public interface ILocalizationInitializer
    {
        /// <summary>
        /// Sets the current culture and UI culture context to use to current thread.
        /// </summary>
        /// <param name="uiThread">The UI thread.</param>
        /// <returns>True if localization is initialized for the thread.</returns>
        bool SetCurrentLanguage(Thread uiThread);
    }
}
