namespace Common.ExceptionHandling
{
    using System;

    /// <summary>
    /// Interface to a service that provides a standard way of handling fatal exceptions.
    /// </summary>
    public interface IFailFastService
    {
        /// <summary>
        /// A exception hook for exceptions that are unrecoverable. Using this will log an error, display a message box and stop the application by shutting it down.
        /// The intention is to avoid an application to continue running after an <see cref="Exception"/>, as possible problems such as memory leaks or other
        /// unexpected behaviour is not acceptable when running witness in a building/factory/plant environment. Only debug breakpoints should
        /// be allowed to suppress this mechanism, which stands for a major design change away.
        /// </summary>
        /// <param name="errorMessage">The preferred error message.</param>
        /// <param name="fatalException">The exception that lead to a major problem.</param>
        void FailFast(string errorMessage, Exception fatalException);
    }
}
